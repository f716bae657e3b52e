using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using System;

namespace Velteto.TestSetControl.Core
{
    /// <summary>
    /// The server sent a notification of error code type with more error information.
    /// These codes are returned by control threads.
    /// </summary>
    public enum EngineErrorCode : int
    {
        /// <summary>
        /// Error on hardware level.
        /// </summary>
        Hardware = 0,

        /// <summary>
        /// Internal sw error
        /// </summary>
        Internal = 1,

        /// <summary>
        /// Functionality not supported.
        /// </summary>
        NotSupported = 2,

        /// <summary>
        /// License related, eg request exceeds allowed amount.
        /// </summary>
        LicenseViolation = 3,

        /// <summary>
        /// License eg expired.
        /// </summary>
        LicenseExpired = 4,

        /// <summary>
        /// No network connection available.
        /// </summary>
        NoNetworkConnection = 5,

        /// <summary>
        /// Resource already locked.
        /// </summary>
        ResourcesAlreadyLocked = 6,

        /// <summary>
        /// No more memory to cache events for this session.
        /// </summary>
        OutOfMemory = 7,

        /// <summary>
        /// No more memory to cache events for this session.
        /// </summary>
        EventBufferOverrun = 8,

        /// <summary>
        /// Amplifier not plugged.
        /// </summary>
        AmplifierNotAvailable = 9,

        /// <summary>
        /// EDSI interface driver hardware error.
        /// </summary>
        EdsiHardware = 10,

        /// <summary>
        /// External amplifier switch shut down.
        /// </summary>
        ExternalAmplifierShutdown = 11,

        /// <summary>
        /// LLx hardware extension shut down.
        /// </summary>
        LlxExtensionShutdown = 12,

        /// <summary>
        /// Device is over temperature.
        /// </summary>
        OverTemperature = 13,

        /// <summary>
        /// Error while setting the GOOSE configuration.
        /// </summary>
        GooseConfigError = 14,

        /// <summary>
        /// The GOOSE application identifier (g_cbReferences) is duplicated. The valid range is 0..65535.
        /// </summary>
        GooseCBReferenceDuplicated = 15,

        /// <summary>
        /// Error while setting the Sampled Values configuration.
        /// </summary>
        SampledValuesConfigError = 16,

        /// <summary>
        /// The device detected communication with an tainted amplifier.
        /// </summary>
        Tainted = 17,

        /// <summary>
        /// Indicates that the battery for powering the realtime clock is empty or missing.
        /// </summary>
        RtcBatteryEmpty = 18,

        /// <summary>
        /// Indicates that the fan check failed.
        /// </summary>
        FanCheckFailed = 19,

        /// <summary>
        /// Indicates that the connected amplifiers were switched off because someone pressed the emergency off button of the test set or attached remote emergency off button.
        /// </summary>
        AmplifiersSwitchedOffBecauseOfEmergencyOff = 20,

        /// <summary>
        /// Indicates that the connected amplifiers were switched off by the Safety module, because someone pressed the disarm button of the test set or attached remote control.
        /// </summary>
        AmplifiersSwitchedOffBecauseOfDisarm = 21,

        /// <summary>
        /// Indicates that the connected amplifiers were switched off because the test set's temperature was to high.
        /// </summary>
        AmplifiersSwitchedOffBecauseOfOverTemperature = 22,

        /// <summary>
        /// Indicates that the connected amplifiers were switched off.
        /// </summary>
        AmplifiersSwitchedOff = 23,

        /// <summary>
        /// The frequency limit is exceeded (out of range).
        /// </summary>
        FrequencyLimitExceeded = 24,

        /// <summary>
        /// The number of tasks inside the task vector is full.
        /// No more tasks can be added.
        /// </summary>
        TaskVectorFull = 25,

        /// <summary>
        /// The device has detected an invalid date time value, possibly because the battery to power the realtime clock is empty.
        /// </summary>
        InvalidDateTime = 26,

        /// <summary>
        /// PLL did not lock in to the desired time source in time.
        /// </summary>
        PLLockedFailed = 27,

        /// <summary>
        /// The device synchronization to the grandmaster clock is lost.
        /// </summary>
        SynchronizationToExternalTimeBaseLost = 28,

        /// <summary>
        /// No client is associated to the test set. First call "+helo, ASSO" before commands controlling generators are called.
        /// </summary>
        NotAssociated = 29,

        /// <summary>
        /// The safety switch is disarmed and the VELTETO safety link hardware to the amplifiers is turned off.
        /// </summary>
        SafetyLinkNotArmed = 30,

        /// <summary>
        /// Power supply failure.
        /// </summary>
        PowerSupplyError = 31,

        /// <summary>
        /// One ore more pre activation check failed.
        /// </summary>
        PreActivationCheck = 32,
    }

    /// <summary>
    /// These server error codes are returned in <see cref="DeviceException.ErrorCode"/> value.
    /// </summary>
    public enum DeviceErrorCode : int
    {
        /// <summary>
        /// No further information.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Amplifier not initialized (e.g. after power cycle of amplifier).
        /// </summary>
        Init = 1,

        /// <summary>
        /// Range exceeded or below the minimum.
        /// </summary>
        OutOfRange = 8,

        /// <summary>
        /// The required amplifier is not connected to the test set.
        /// </summary>
        NoAmplifierAvailable = 26,

        /// <summary>
        /// The functionality is not supported by the connected amplifier.
        /// </summary>
        NotSupported = 27,

        /// <summary>
        /// The amplifier is not available or locked already.
        /// </summary>
        AmplifierIsInUse = 29,

        /// <summary>
        /// The CMControl device memory is all used up (e.g too many sequences are uploaded).
        /// </summary>
        OutOfCmcMemory = 32,

        /// <summary>
        /// The license validation failed. See log file of test set for more information.
        /// </summary>
        LicenseFileError = 39,

        /// <summary>
        /// The license validation failed at server side. See log file of test set for more information.
        /// </summary>
        LicenseFormatError = 40,

        /// <summary>
        /// The format of the license file is wrong.
        /// </summary>
        InvalidLicense = 41,

        /// <summary>
        /// The communication with the external amplifier of a CMC 850 test set failed.
        /// </summary>
        ExternalAmplifierCommunicationError = 48,

        /// <summary>
        /// The value set of the date or time is not correct.
        /// </summary>
        InvalidDateTime = 57,

        /// <summary>
        /// The task vector is full. No more task are allowed to be added.
        /// </summary>
        TaskVectorFull = 65,

        /// <summary>
        /// The test set is already associated to another client.
        /// </summary>
        ResourceAlreadyLocked = 72,

        /// <summary>
        /// The lock codes for the separate resources are spaced three apart, from 82 to 115.
        /// </summary>
        AnalogOutputAlreadyLocked = 82,
        AuxDCAlreadyLocked = 85,
        MultipurposeInputAlreadyLocked = 88,
        BinaryInputAlreadyLocked = 91,
        BinaryOutputAlreadyLocked = 94,
        TransistorOutputAlreadyLocked = 97,
        GpsAlreadyLocked = 106,
        SequencerAlreadyLocked = 109,

        /// <summary>
        /// These codes continue the three-apart spacing.
        /// </summary>
        SampleBufferAlreadyLocked = 112,
        MeasuringDspAlreadyLocked = 115,

        /// <summary>
        /// The external LL46 (HV amplifier) is shutdown after an OVERLOAD condition.
        /// </summary>
        ExternalAmplifierShutdown = 120,

        /// <summary>
        /// The license has expired.
        /// </summary>
        LicenseExpired = 125,

        /// <summary>
        /// For CMC 850 only: The lock key is invalid.
        /// </summary>
        InvalidLockInformation = 128,

        /// <summary>
        /// The client is not associated to the test set.
        /// </summary>
        NotAssociated = 144,

        /// <summary>
        /// This is a lock error code like the ones above, but it falls outside their three-apart
        /// spacing.
        /// </summary>
        TimeResourceAlreadyLocked = 151,

        /// <summary>
        /// The test set is over temperature. OnlineDC is not possible.
        /// </summary>
        OverTemperatureError = 153,

        /// <summary>
        /// The GOOSE configuration could not be set.
        /// </summary>
        GooseConfigSetFailed = 155,

        /// <summary>
        /// The Sampled Values configuration could not be set.
        /// </summary>
        SampledValuesConfigSetFailed = 157,

        /// <summary>
        /// The license is missing or invalid.
        /// </summary>
        NoLicense = 167,

        /// <summary>
        /// Opening one or more files failed.
        /// </summary>
        FileOpenFailed = 170,

        /// <summary>
        /// Signal feed presently not possible due system state.
        /// </summary>
        CommandNotAllowed = 182,

        /// <summary>
        /// Error activating amplifier, since pre-activation check failed.
        /// </summary>
        ErrorActivatingAmplifier = 186,

        /// <summary>
        /// Transmission of sampled values generation failed due to the fact that the safety switch is disarmed.
        /// </summary>
        SafetyLinkNotArmed = 190,

        /// <summary>
        /// Pre-activation check failed.
        /// </summary>
        PreActivationCheck = 191,
    }
}
