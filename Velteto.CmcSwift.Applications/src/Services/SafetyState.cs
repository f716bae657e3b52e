/*
 * Values for ITestSetService.SafetyState, ranging from NotReady to FailSafe.
 */
namespace Velteto.CmcSwift.Applications.Services;


public enum SafetyState
{
    NotReady,
    Unconfirmed,
    Disabled,
    Active,
    ActiveReady,
    SafeLocked,
    Safe,
    FailSafe,
}
