/*
 * Carries the scale used when sample values are converted to shorts: each sample is multiplied by
 * short.MaxValue and divided by Amplitude.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputUserSignalAmplitudeCommand : AnalogOutputUserSignalChangeCommand
  {
    public AnalogOutputUserSignalAmplitudeCommand(Signal signal, UserSignalForm userSignalForm) : base(signal, userSignalForm)
    {
    }

    public double Amplitude { get; set; }
  }
}
