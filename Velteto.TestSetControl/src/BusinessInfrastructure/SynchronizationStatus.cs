/*
 * Four public sync statuses, fewer than the nine in InternalSyncStatus.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SynchronizationStatus : int
    {
        Disabled = 0,
        Listening = 1,
        Uncalibrated = 2,
        Synchronized = 3,
    }
}
