/*
 * Event data that carries the exception reported when an operation completes.
 */
using System;

namespace Velteto.CmcSwift.Presentation.Controls {
	public class CompletedEventArgs : EventArgs {
		public Exception Error { get; }

		public CompletedEventArgs(Exception error) {
			Error = error;
		}
	}
}
