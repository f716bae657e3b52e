using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Internal system and hardware errors. These are serious error and need re-initiaizing the device or a factory reset.
    /// </summary>
    [Flags]
    internal enum InternalErrors : int
    {
        /// <summary>
        /// Flags enum: each error is one bit, so several can be set at once. Bit 0x0002_0000 is not
        /// assigned.
        /// </summary>
        None = 0x0000_0000,

        /// <summary>
        /// The driver failed to signal the disarm event because the driver doesn't provide notification events.
        /// </summary>
        InterruptNotAvailable = 0x0000_0001,

        /// <summary>
        /// The commands sent to the RHS board were not recognized by its software. (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        CommandNotDefined = 0x0000_0002,

        /// <summary>
        /// The RHS board name doesn't follow the required pattern "CMS/CMC_AD_DA_BOARD"  (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        AdDaBoardNotPresent = 0x0000_0004,

        /// <summary>
        /// The watchdog timer has timed out. The program will not update its state anymore. Error will occur when a microprocessor crashes.
        /// </summary>
        /// <remarks>
        /// This check is still implemented in client software, not the server.
        /// </remarks>
        WatchDogTimeout = 0x0000_0010,

        /// <summary>
        /// The ADC transfer is not working properly or the ADC timed out.
        /// </summary>
        AdConverterTimeout = 0x0000_0020,

        /// <summary>
        /// Error with shift register in measurement DSP.
        /// </summary>
        /// <remarks>This is unused by current firmware.</remarks>
        ShiftRegisterError = 0x0000_0040,

        /// <summary>
        /// Indicates that the firmware detected an license violation and is locked.
        /// </summary>
        LicenseViolation = 0x0000_0080,

        /// <summary>
        /// Indicates voltage sources have external current present
        /// (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        ExternalInfeedCurrentOutput = 0x0000_0100,

        /// <summary>
        /// Indicates that the ground wire is not connected
        /// (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        GroundwireBreak = 0x0000_0200,

        /// <summary>
        /// Indicates power level of the linear voltage amplifier is too high
        /// (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        LineInputPowerTooHigh = 0x0000_0400,

        /// <summary>
        /// Indicates voltage amplifier voltage supply is not available
        /// </summary>
        VoltageAmplifierSupplyError = 0x0000_0800,

        /// <summary>
        /// Indicates hardware failure of an measurement module
        /// (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        MeasurementModuleError = 0x0000_1000,

        /// <summary>
        /// The device detected a wrong value in one of the command's parameters.
        /// </summary>
        WrongCommandParameters = 0x0000_2000,

        /// <summary>
        /// Error with frequency limit exceeded (see notification <see cref="PrimaryStatusRegister.InternalErrors"/>)
        /// </summary>
        FrequencyLimitExceeded = 0x0000_4000,

        /// <summary>
        /// The device detected communication with an tainted amplifier.
        /// </summary>
        Tainted = 0x0000_8000,

        /// <summary>
        /// Indicates the detection of an fault condition of the other fault currents device.
        /// </summary>
        AuxDCError = 0x0001_0000,

        /// <summary>
        /// Indicates that the battery for powering the realtime clock is empty or missing. 
        /// The real time clock is not synchronized. 
        /// This means the time stamps of the events in the CMControl event buffer is not reliable. 
        /// The battery has to be replaced by a skilled person.
        /// </summary>
        RtcBatterEmpty = 0x0004_0000,

        /// <summary>
        /// Indicates overload of the PoE budget either by the test set or the connected amplifiers. 
        /// The amplifiers have been shut down.
        /// </summary>
        PoEPowerBudgetExceeded = 0x0008_0000,

        /// <summary>
        /// Indicates an overload on a PoE output. All PoE are shut down.
        /// </summary>
        PoEOverload = 0x0010_0000,

        /// <summary>
        /// Pass error from DG board
        /// </summary>
        SampleStreamingTransferError = 0x0020_0000,

        /// <summary>
        /// Pass overflow from DG board
        /// </summary>
        SampleStreamingDataUnderflow = 0x0040_0000,

        /// <summary>
        /// Indicates that the Safety module has been disarmed, hence the connected amplifiers have been shut down.
        /// </summary>
        SafetySwitchOffBecauseOfDisarm = 0x0080_0000,

        /// <summary>
        /// Indicates that the Safety module has been disarmed by pressing the emergency off switch, hence the VELTETO safety link hardware to the amplifiers has been turned off. The amplifiers have been shutdown.
        /// </summary>
        SafetySwitchOffBecauseOfEmergencyOff = 0x0100_0000,
    }
}
