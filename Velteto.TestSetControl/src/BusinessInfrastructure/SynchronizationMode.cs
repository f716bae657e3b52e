/*
 * No sync, PTP or IRIG-B, with values 0 to 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SynchronizationMode : int
    {
        None = 0,
        Ptp = 1,
        IrigB = 2,
    }
}
