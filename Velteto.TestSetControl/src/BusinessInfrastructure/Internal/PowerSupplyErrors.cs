/*
 * Flag bits for power supply faults; several can be set at once.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Indicates hardware failure of power supply.
    /// </summary>
    [Flags]
    internal enum PowerSupplyErrors : int
    {
        None = 0x0000_0000,
        /// <summary>
        /// The bits 0x1 through 0x400 share names, in order, with PowerSupplyErrorCode values 0
        /// through 10; for example, MoistureDetected is bit 10 here and code 10 there.
        /// </summary>
        NoProtectiveEarthDetected = 0x0000_0001,
        DCLinkCouldNotBeEnabled = 0x0000_0002,
        EnvironmentalTemperatureOutOfRange = 0x0000_0004,
        MainsOvervoltage = 0x0000_0008,
        MainsUndervoltage = 0x0000_0010,
        MainsVoltageDipOrPowerChordUnplugged = 0x0000_0020,
        TripOfSimulatedFuse = 0x0000_0040,
        PowerSupplyOvertemperature = 0x0000_0080,
        TooMuchPowerDrawn = 0x0000_0100,
        InternalError = 0x0000_0200,
        MoistureDetected = 0x0000_0400,
        /// <summary>
        /// Top bit; it is written unchecked because 0x8000_0000 exceeds int.MaxValue, so as an int
        /// it is negative.
        /// </summary>
        InternalCommunicationError = unchecked((int)0x8000_0000),
    }
}
