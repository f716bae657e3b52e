/*
 * Carries the frequency that BuildCommand writes as the f(...) part of a line.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputFrequencyChangeCommand : AnalogOutputChangeCommand
  {
    public double Frequency { get; set; }
  }
}
