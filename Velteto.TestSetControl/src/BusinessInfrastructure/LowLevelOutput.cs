/*
 * Output groups with negative values, from -1 down to -4.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum LowLevelOutput : int
    {
        LL13 = -1,
        LL46 = -2,
        LL79 = -3,
        LL1012 = -4,
    }
}
