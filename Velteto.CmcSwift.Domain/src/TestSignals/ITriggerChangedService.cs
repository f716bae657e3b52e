namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// Told when a binary input switch-off trigger is activated.
    /// </summary>
    public interface ITriggerChangedService
    {
        void NotifyTriggerActivated();
    }
}
