using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Arguments of errors occured.
    /// </summary>
    public class ErrorOccurredEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorOccurredEventArgs"/> class.
        /// </summary>
        /// <param name="exception">The exception with errors.</param>
        public ErrorOccurredEventArgs(Exception exception)
        {
            // The exception is stored as passed, with no null check.
            Exception = exception;
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; }
    }
}
