/*
 * Fluent setters for sine signal forms. Each assigns one property on the given instance and
 * returns that same instance, so calls chain, as in form.SetPhase(90).SetFrequency(50).
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class SinusSignalFormExtension
    {
        public static ISinusSignalForm SetPhase(this ISinusSignalForm signalForm, double phase)
        {
            signalForm.Phase = phase;
            return signalForm;
        }

        public static ISinusSignalForm SetFrequency(this ISinusSignalForm signalForm, double frequency)
        {
            signalForm.Frequency = frequency;
            return signalForm;
        }
    }
}
