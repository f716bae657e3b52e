/*
 * Carries the point at which a touch action took place.
 */
namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public class TouchActionEventArgs {
		public Point Location { get; }

		public TouchActionEventArgs(Point location) {
			Location = location;
		}
	}
}
