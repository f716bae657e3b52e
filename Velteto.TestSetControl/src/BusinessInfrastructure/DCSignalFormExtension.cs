/*
 * Sets the amplitude on a DC signal form and returns that same form, so calls can be chained.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public static class DCSignalFormExtension
    {
        public static IDCSignalForm SetAmplitude(this IDCSignalForm signalForm, double amplitude)
        {
            signalForm.Amplitude = amplitude;
            return signalForm;
        }
    }
}
