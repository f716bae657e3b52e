/*
 * Translates device error codes into engine error codes and decides which errors are fatal. A
 * device code found in the shared table maps straight to its engine code; any other code becomes
 * Hardware when fatal and Internal when not. A device code is fatal when it is absent from the
 * non-fatal list. An engine code's fatality is traced back through the same table, so both tables
 * must be edited together when codes are added.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velteto.TestSetControl.Core
{

    public static class ErrorCodeHelper
    {

        /// <summary>
        /// Several device codes share one engine code: every listed AlreadyLocked code maps to
        /// ResourcesAlreadyLocked, and several license codes map to LicenseViolation. The reverse
        /// lookup in IsFatalError(EngineErrorCode) depends on which device key it reaches first for
        /// a shared value.
        /// </summary>
        private static readonly Dictionary<DeviceErrorCode, EngineErrorCode> commonErrors = new Dictionary<DeviceErrorCode, EngineErrorCode>
        {
            {DeviceErrorCode.NoAmplifierAvailable, EngineErrorCode.AmplifierNotAvailable},
            {DeviceErrorCode.AmplifierIsInUse, EngineErrorCode.AmplifierNotAvailable},
            {DeviceErrorCode.OutOfCmcMemory, EngineErrorCode.OutOfMemory},
			{DeviceErrorCode.NotSupported, EngineErrorCode.NotSupported},
            {DeviceErrorCode.LicenseFileError, EngineErrorCode.LicenseViolation},
            {DeviceErrorCode.LicenseFormatError, EngineErrorCode.LicenseViolation},
            {DeviceErrorCode.InvalidLicense, EngineErrorCode.LicenseViolation},
            {DeviceErrorCode.ExternalAmplifierCommunicationError, EngineErrorCode.ExternalAmplifierShutdown},
            {DeviceErrorCode.ResourceAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.AnalogOutputAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.AuxDCAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.BinaryInputAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.BinaryOutputAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.TransistorOutputAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.GpsAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.SequencerAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.SampleBufferAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.MeasuringDspAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
            {DeviceErrorCode.TimeResourceAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
			{DeviceErrorCode.MultipurposeInputAlreadyLocked, EngineErrorCode.ResourcesAlreadyLocked},
			{DeviceErrorCode.ExternalAmplifierShutdown, EngineErrorCode.ExternalAmplifierShutdown},
            {DeviceErrorCode.LicenseExpired, EngineErrorCode.LicenseExpired},
            {DeviceErrorCode.InvalidLockInformation, EngineErrorCode.LicenseViolation},
            {DeviceErrorCode.NotAssociated, EngineErrorCode.NotAssociated},
            {DeviceErrorCode.OverTemperatureError, EngineErrorCode.OverTemperature},
            {DeviceErrorCode.GooseConfigSetFailed, EngineErrorCode.GooseConfigError},
            {DeviceErrorCode.SampledValuesConfigSetFailed, EngineErrorCode.SampledValuesConfigError},
            {DeviceErrorCode.NoLicense, EngineErrorCode.LicenseViolation},
            {DeviceErrorCode.ErrorActivatingAmplifier, EngineErrorCode.AmplifiersSwitchedOff},
            {DeviceErrorCode.InvalidDateTime, EngineErrorCode.InvalidDateTime},
			{DeviceErrorCode.TaskVectorFull, EngineErrorCode.TaskVectorFull },
			{DeviceErrorCode.SafetyLinkNotArmed, EngineErrorCode.SafetyLinkNotArmed },
			{DeviceErrorCode.PreActivationCheck, EngineErrorCode.PreActivationCheck },
		};

        /// <summary>
        /// Every device code not in this list counts as fatal. Some codes in the shared table are
        /// missing here, such as LicenseExpired and NotAssociated, so they map to their own engine
        /// code yet still count as fatal.
        /// </summary>
        private static readonly DeviceErrorCode[] nonFatalErrors =
        {
            DeviceErrorCode.NoAmplifierAvailable,
			DeviceErrorCode.AmplifierIsInUse,
			DeviceErrorCode.NotSupported,
			DeviceErrorCode.OutOfCmcMemory,
			DeviceErrorCode.ExternalAmplifierCommunicationError,
			DeviceErrorCode.InvalidDateTime,
			DeviceErrorCode.TaskVectorFull,
			DeviceErrorCode.ResourceAlreadyLocked,
            DeviceErrorCode.AnalogOutputAlreadyLocked,
            DeviceErrorCode.AuxDCAlreadyLocked,
            DeviceErrorCode.BinaryInputAlreadyLocked,
            DeviceErrorCode.BinaryOutputAlreadyLocked,
            DeviceErrorCode.TransistorOutputAlreadyLocked,
            DeviceErrorCode.GpsAlreadyLocked,
            DeviceErrorCode.SequencerAlreadyLocked,
            DeviceErrorCode.SampleBufferAlreadyLocked,
            DeviceErrorCode.MeasuringDspAlreadyLocked,
			DeviceErrorCode.ExternalAmplifierShutdown,
			DeviceErrorCode.TimeResourceAlreadyLocked,
			DeviceErrorCode.OverTemperatureError,
			DeviceErrorCode.ErrorActivatingAmplifier,
			DeviceErrorCode.MultipurposeInputAlreadyLocked,
			DeviceErrorCode.GooseConfigSetFailed,
			DeviceErrorCode.SampledValuesConfigSetFailed,
			DeviceErrorCode.SafetyLinkNotArmed,
		};


        public static EngineErrorCode GetEngineErrorCode(DeviceErrorCode errorCode)
        {
            // A mapped code returns its table value whether or not it is fatal; for example,
            // OverTemperatureError gives OverTemperature.
            if (commonErrors.TryGetValue(errorCode, out var result))
            {
                return result;
            }

            // An unmapped code is fatal unless nonFatalErrors lists it, which gives Hardware or
            // Internal respectively.
            return IsFatalError(errorCode) ? EngineErrorCode.Hardware : EngineErrorCode.Internal;
        }

        public static bool IsFatalError(DeviceErrorCode errorCode)
        {
            // Linear search over the array: AmplifierIsInUse is listed, so it returns false, while
            // LicenseExpired is not, so it returns true.
            return !nonFatalErrors.Contains(errorCode);
        }

        public static bool IsFatalError(EngineErrorCode engineErrorCode)
        {
            // Hardware is fatal and Internal is not, with no lookup needed. Any other engine code
            // is traced to the first device key in the table's enumeration that maps to it, and
            // that key's fatality decides: AmplifierNotAvailable reaches NoAmplifierAvailable,
            // which is non-fatal. First throws InvalidOperationException when no table entry has
            // the given value.
            return engineErrorCode == EngineErrorCode.Hardware
                   || (engineErrorCode != EngineErrorCode.Internal && IsFatalError(commonErrors.First(x => x.Value == engineErrorCode).Key));
        }
    }
}
