using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Errors that can occur during PTP synchronization.
    /// </summary>
    [Flags]
    internal enum GpsPtpErrors : int
    {
        /// <summary>
        /// Flags enum: bits 0..5 are local errors and bit 16 is the PPS error; bit 30 is reserved
        /// for losing the grandmaster.
        /// </summary>
        None = 0x0000_0000,

        /// <summary>
        /// GPS board or encoder error.
        /// </summary>
        HardwareFailure = 0x0000_0001,

        /// <summary>
        /// The CMControl is not able to reply for a long time.
        /// </summary>
        InternalCommunicationsError = 0x0000_0002,

        /// <summary>
        /// The synchronization process had a fatal error and cannot continue.
        /// </summary>
        InitializationError = 0x0000_0004,

        /// <summary>
        /// A trigger see SyncGo task on channel 0 is still active.
        /// </summary>
        TriggerFailChannelZero = 0x0000_0008,

        /// <summary>
        /// A trigger see SyncGo task on channel 1 is still active.
        /// </summary>
        TriggerFailChannelOne = 0x0000_0010,

        /// <summary>
        /// The CMCplus to CMControl is not able to reply for a long time.
        /// </summary>
        GpsCommunicationsError = 0x0000_0020,

        /// <summary>
        /// No valid PPS signal is received via PTP from grandmaster clock.
        /// </summary>
        NoValidPpsFromPtpGrandmaster = 0x0001_0000,

        /// <summary>
        /// The CMControl or CMCPlus has lost the synchronization to the external PTP server.
        /// </summary>
        SynchronizationToExternalPtpGrandmasterLost = 0x4000_0000,
    }
}
