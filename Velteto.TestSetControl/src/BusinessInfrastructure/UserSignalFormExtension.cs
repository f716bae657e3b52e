/*
 * Fluent setters for user-defined signal forms: periodic forms get phase and frequency, and
 * transient forms get a sampling rate. Each method writes one property on the passed instance and
 * returns the same instance, so calls can be chained. No value is checked here.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class PeriodicUserSignalFormExtension
    {
        public static IPeriodicUserSignalForm SetPhase(this IPeriodicUserSignalForm signalForm, double phase)
        {
            signalForm.Phase = phase;
            return signalForm;
        }

        public static IPeriodicUserSignalForm SetFrequency(this IPeriodicUserSignalForm signalForm, double frequency)
        {
            signalForm.Frequency = frequency;
            return signalForm;
        }
    }

    public static class TransientUserSignalFormExtension
    {
        public static ITransientUserSignalForm SetSamplingRate(this ITransientUserSignalForm signalForm, double samplingRate)
        {
            signalForm.SamplingRate = samplingRate;
            return signalForm;
        }
    }
}
