using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.EdsiFunction
{
    /// <summary>
    /// Flags enum: the two high bits report communication errors, and bit 31 needs unchecked.
    /// </summary>
    [Flags]
    internal enum EdsiGenericState : int
    {
        HardwareError = 0x00000001,
        Overtemperature = 0x00000002,
        FrequencyLimitExceeded = 0x00000004,

        /// <summary>
        /// Indicates that a error has occurred during communication with the Edsi device.
        /// </summary>
        DeviceTimeoutError = 0x4000_0000,

        /// <summary>
        /// Communication error with device.
        /// </summary>
        DeviceConnectionError = unchecked((int)0x8000_0000)
    }
}
