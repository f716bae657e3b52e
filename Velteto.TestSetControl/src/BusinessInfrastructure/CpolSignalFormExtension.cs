/*
 * Fluent phase setter for ICpolSignalForm that writes the phase and returns the same instance for
 * chaining.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class CpolSignalFormExtension
    {
        public static ICpolSignalForm SetPhase(this ICpolSignalForm signalForm, double phase)
        {
            signalForm.Phase = phase;
            return signalForm;
        }
    }
}
