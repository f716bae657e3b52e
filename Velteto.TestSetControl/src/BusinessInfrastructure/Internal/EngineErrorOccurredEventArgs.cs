/*
 * Event arguments that carry one exception, set at construction and read-only after that.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class EngineErrorOccurredEventArgs : EventArgs
    {
        public Exception Exception { get; }

        public EngineErrorOccurredEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
