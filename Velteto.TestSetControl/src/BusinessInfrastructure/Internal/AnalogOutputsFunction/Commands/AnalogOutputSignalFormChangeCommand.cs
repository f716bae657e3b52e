/*
 * Signal-form commands that BuildCommand turns into waveform lines on the signal's channel. The
 * CPOL form carries an optional phase index, where null and 1 to 3 are the accepted values. The
 * periodic and transient user-signal forms differ only in type, which decides whether ", single"
 * is appended to the user waveform line.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputCpolSignalFormChangeCommand : AnalogOutputSignalFormChangeCommand
  {
    public AnalogOutputCpolSignalFormChangeCommand(Signal signal, int? phaseIndex) : base(signal)
    {
      PhaseIndex = phaseIndex;
    }

    public int? PhaseIndex { get; }
  }

  internal class AnalogOutputPeriodicUserSignalFormChangeCommand : AnalogOutputUserSignalChangeCommand
  {
    public AnalogOutputPeriodicUserSignalFormChangeCommand(Signal signal, UserSignalForm userSignalForm) : base(
      signal, userSignalForm)
    {
    }
  }

  internal class AnalogOutputTransientSignalFormChangeCommand : AnalogOutputUserSignalChangeCommand
  {
    public AnalogOutputTransientSignalFormChangeCommand(Signal signal, UserSignalForm userSignalForm) : base(signal,
      userSignalForm)
    {
    }
  }
}
