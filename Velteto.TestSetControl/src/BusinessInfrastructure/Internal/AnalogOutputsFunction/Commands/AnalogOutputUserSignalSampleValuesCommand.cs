/*
 * Carries the raw samples of one user signal form; their count sizes the allocation, and each
 * value is scaled by the form's amplitude command before download.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputUserSignalSampleValuesCommand : AnalogOutputUserSignalChangeCommand
  {
    public AnalogOutputUserSignalSampleValuesCommand(Signal signal, UserSignalForm userSignalForm, IReadOnlyList<double> sampleValues) : base(signal, userSignalForm)
    {
      SampleValues = sampleValues;
    }

    public IReadOnlyList<double> SampleValues { get; }
  }
}
