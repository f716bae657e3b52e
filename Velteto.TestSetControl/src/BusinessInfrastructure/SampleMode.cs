/*
 * Three ways to express sample rate, with values 0 to 2.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SampleMode : int
    {
        SamplesPerPeriod = 0,
        SamplesPerSecond = 1,
        SecondsPerSample = 2,
    }
}
