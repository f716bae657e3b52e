/*
 * Three sampled value source kinds, with values 0 to 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SampledValuesSourceType : int
    {
        Zero = 0,
        EngineGeneratorMapping = 1,
        SumOfSignals = 2,
    }
}
