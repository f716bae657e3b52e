/*
 * Declares a two-member amplifier group and an amplifier configuration that also carries an
 * amplifier number.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    enum AmplifierGroup
    {
        A,
        B
    }

    interface IInternalAmplifierConfiguration : IAmplifierConfiguration
    {
        int AmplifierNumber { get; }
    }
}
