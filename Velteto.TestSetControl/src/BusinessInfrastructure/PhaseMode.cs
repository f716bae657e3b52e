/*
 * Three phase modes with explicit values 0 to 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PhaseMode : int
    {
        Absolute = 0,
        Differential = 1,
        DifferentialWithReference = 2,
    }
}
