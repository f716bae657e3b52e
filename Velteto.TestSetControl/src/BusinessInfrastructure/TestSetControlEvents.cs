using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// An exception indicating that a error occurred when trying to connect to a test set.
    /// </summary>
    public class TestSetConnectException : Exception
    {
        /// <summary>
        /// Thrown while establishing a connection; inner holds the underlying cause when one
        /// exists.
        /// </summary>
        public TestSetConnectException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// An exception indicating that the connection with a test set was unexpectedly closed.
    /// </summary>
    public class TestSetDisconnectedException : Exception
    {
        /// <summary>
        /// Thrown once a connection that was already open is lost, unlike TestSetConnectException.
        /// </summary>
        public TestSetDisconnectedException(string message, Exception inner = null) :
            base(message, inner)
        {
        }
    }
}
