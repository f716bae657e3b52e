/*
 * Holds three exceptions, GeneralError, EthError and UsbError, set once in the constructor so each
 * kind of error can be reported on its own.
 */
using System;

namespace Velteto.TestSetControl.Interfaces.ITsil
{

    public class DiscoveryStatus
    {
        public DiscoveryStatus(
                Exception generalError,
                Exception ethError,
                Exception usbError)
        {
            GeneralError = generalError;
            EthError = ethError;
            UsbError = usbError;
        }

        public Exception GeneralError { get; }

        public Exception EthError { get; }

        public Exception UsbError { get; }
    }
}
