/*
 * Error kinds a test set operation can report, covering association, firmware, connect and execute
 * failures, amplifier and safety issues, security credential problems, and binary input voltage or
 * amplitude range violations.
 */
namespace Velteto.CmcSwift.Applications.Services;

public enum TestSetError
{
    Unknown,
    AssociationFailed,
    IncompatibleFirmwareVersion,
    ConnectFails,
    ExecuteFails,
    ResourceNotAvailable,
    LicenseError,
    GroundWireBroken,
    Disconnected,
    AmplifierConfigNotAvailable,
    AmplifierSwitchedOff,
    AmplifierSwitchedOffOverTemperature,
    EventBufferOverrun,
    ValidationError,
    BinaryInputsNominalVoltageOutOfRange,
    SafetyIssueFailSafe,
    SafetyIssueUnconfirmed,
    SecurityUnknownError,
    SecurityCredentialsInvalid,
    SecurityLevel2Expected,
    SecurityCredentialsBadPassword,
    AmplifiersSwitchedOffBecauseOfDisarmOrEmergencyOff,
    AmplitudeOfVNOrINOutOfRange,
}
