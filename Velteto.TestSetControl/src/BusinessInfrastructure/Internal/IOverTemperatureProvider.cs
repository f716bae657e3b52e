/*
 * Declares a source that reports whether an over-temperature error is present.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    interface IOverTemperatureProvider
    {
        bool OverTemperatureError { get; }
    }
}
