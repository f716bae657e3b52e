/*
 * Four output signal kinds with explicit values 0 to 3.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum LlxOutputSignalType : int
    {
        Standard = 0,
        Zero = 1,
        Differential = 2,
        DifferentialZero = 3,
    }
}
