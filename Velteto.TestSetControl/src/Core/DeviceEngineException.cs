/*
 * Exception that carries a DeviceErrorCode along with its message and inner exception; the code is
 * Ok when none is given.
 */
using System;

namespace Velteto.TestSetControl.Core
{
    
    public class DeviceEngineException : Exception
    {

        public DeviceEngineException(string message, Exception inner = null, DeviceErrorCode errorCode = DeviceErrorCode.Ok)
            : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public DeviceErrorCode ErrorCode { get; }
    }
}
