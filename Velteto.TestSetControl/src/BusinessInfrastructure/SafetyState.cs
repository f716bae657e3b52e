/*
 * Public safety states with values 0 to 7, numbered apart from SafetyConsolidatedState.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SafetyState : int
    {
        NotReady = 0,
        Unconfirmed = 1,
        Disabled = 2,
        Active = 3,
        ActiveReady = 4,
        SafeLocked = 5,
        Safe = 6,
        FailSafe = 7,
    }
}
