/*
 * Gesture recognizer type with no members beyond the command binding of GestureRecognizerCore.
 */
namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public class MovedGestureRecognizer : GestureRecognizerCore {
		public MovedGestureRecognizer() {
		}
	}
}
