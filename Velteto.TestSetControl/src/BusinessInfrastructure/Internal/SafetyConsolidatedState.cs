namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Values are explicit and not contiguous: Locked through EmergencyShutOff use 60 to 67, and
    /// the rest use 2 to 8.
    /// </summary>
    internal enum SafetyConsolidatedState : int
    {
        PowerOn = 2,
        Discovering = 3,
        Unconfirmed = 4,
        FailSafe = 5,
        Locked = 60,
        Standby = 61,
        Infeed = 62,
        Arming = 63,
        Ready = 64,
        Outputting = 65,
        Disarming = 66,
        EmergencyShutOff = 67,
        Disabled = 7,
        Updating = 8,
    }
}
