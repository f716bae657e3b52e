/*
 * Runs the bound commands of a set of gesture recognizers.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velteto.CmcSwift.Presentation.GestureRecognizers {
	public static class GestureRecognizerHelper {
		public static void ExecuteCommand(IEnumerable<IGestureRecognizer> gestureRecognizers, object commandParameter = null) {
			// Recognizers that do not implement IGestureCommand, or that have no command, are
			// skipped.
			foreach (var gestureCommand in gestureRecognizers.OfType<IGestureCommand>()) {
				if (gestureCommand.Command == null) continue;
				// A non-null explicit parameter overrides each recognizer's own CommandParameter.
				gestureCommand.Command.Execute(commandParameter ?? gestureCommand.CommandParameter);
			}
		}
	}
}
