/*
 * Generic fluent amplitude setter; returning T keeps the caller's concrete form type, so
 * type-specific setters can follow in a chain.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class SignalFormExtension
    {
        public static T SetAmplitude<T>(this T signalForm, double amplitude)
            where T : ISignalForm
        {
            signalForm.Amplitude = amplitude;
            return signalForm;
        }
    }
}
