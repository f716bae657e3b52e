/*
 * DontCare is -1; the other members run from 0 to 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SimulateFlag : int
    {
        DontCare = -1,
        Normal = 0,
        Simulated = 1,
        Inherited = 2,
    }
}
