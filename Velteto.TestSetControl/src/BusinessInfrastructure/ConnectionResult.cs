using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Connection result. When all exceptions are <see langword="null"/> connection is successful.
    /// </summary>
    public class ConnectionResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionResult"/> class.
        /// </summary>
        /// <param name="generalError">The general error.</param>
        /// <param name="ethError">The LAN error.</param>
        /// <param name="usbError">The USB error.</param>
        public ConnectionResult(Exception generalError, Exception ethError, Exception usbError)
        {
            // Any of these may be null. A non-null exception marks that channel as failed.
            GeneralError = generalError;
            EthError = ethError;
            UsbError = usbError;
        }

        /// <summary>
        /// Gets the general error.
        /// </summary>
        /// <value>
        /// The general error.
        /// </value>
        public Exception GeneralError { get; }

        /// <summary>
        /// Gets the LAN error.
        /// </summary>
        /// <value>
        /// The LAN error.
        /// </value>
        public Exception EthError { get; }

        /// <summary>
        /// Gets the USB error.
        /// </summary>
        /// <value>
        /// The USB error.
        /// </value>
        public Exception UsbError { get; }
    }
}
