/*
 * Sinusoidal signal form adding frequency, phase and their step values to amplitude.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface ISinusSignalForm : ISignalForm
    {
        double Frequency { get; set; }
        double Phase { get; set; }
        double FrequencyStep { get; set; }
        double PhaseStep { get; set; }
    }
}
