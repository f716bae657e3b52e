/*
 * Gesture recognizer type with no members beyond the command binding of GestureRecognizerCore.
 */
namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public class CanceledGestureRecognizer : GestureRecognizerCore {
		public CanceledGestureRecognizer() {
		}
	}
}
