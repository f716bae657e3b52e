/*
 * Two precision levels: Standard is 0 and Extended is 1.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PrecisionOption : int
    {
        Standard = 0,
        Extended = 1,
    }
}
