using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Errors that can occur during IRIG-B synchronization.
    /// </summary>
    [Flags]
    internal enum IrigBErrors : int
    {
        /// <summary>
        /// Flags enum: decoder errors use the low bits and encoder errors start at bit 16.
        /// </summary>
        None = 0x0000_0000,

        /// <summary>
        /// Each decoder error is a separate bit, so several can be reported in one value.
        /// </summary>
        DecoderWaitForIrigBReferenceMarker = 0x0000_0001,
        DecoderFrameOrBitError = 0x0000_0002,
        DecoderHighPulseLengthWrong = 0x0000_0004,
        DecoderBitPeriodLengthWrong = 0x0000_0008,
        DecoderFrameError = 0x0000_0010,
        DecoderParityError = 0x0000_0020,

        /// <summary>
        /// This is the first encoder bit, kept apart from the decoder bits below it.
        /// </summary>
        EncoderNoValidPulsePerSecond = 0x0001_0000,

        /// <summary>
        /// The CMControl has lost the synchronization to the external time base. 
        /// </summary>
        SynchronizationToExternalTimeBaseLost = 0x4000_0000,

        /// <summary>
        /// Indicates that the CMControl doesn't detect the CMControl-IRIG-B device connected to the codeconnector.
        /// </summary>
        CmIrigBDeviceNotConnectedToCmc = unchecked((int)0x8000_0000),
    }
}
