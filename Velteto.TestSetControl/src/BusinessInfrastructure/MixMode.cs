/*
 * Five mixing choices with explicit values 0 to 4.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum MixMode : int
    {
        Signal1 = 0,
        Signal2 = 1,
        Add = 2,
        Multiply = 3,
        Off = 4,
    }
}
