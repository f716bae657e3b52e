/*
 * Data classes for analog-output commands, each holding only the settings that BuildCommand reads
 * to form a command line. The change-command subclasses here (harmonic, exponential, triangle,
 * square, period time, phase) are grouped per signal and merged into one line, while the others
 * map to standalone lines. Signal-form and DC commands take a Signal and fix its Parent as their
 * Channel at construction.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputSinusSignalFormChangeCommand : AnalogOutputSignalFormChangeCommand
  {
    public AnalogOutputSinusSignalFormChangeCommand(Signal signal) : base(signal)
    {
    }
  }

  internal class AnalogOutputHarmonicChangeCommand : AnalogOutputChangeCommand
  {
    public double Frequency { get; set; }
    /// <summary>
    /// Defaults to an empty list so an unset value never yields null when the harmonic triples are
    /// joined.
    /// </summary>
    public IReadOnlyList<HarmonicInfo> HarmonicInfos { get; set; } = System.Array.Empty<HarmonicInfo>();
  }

  internal class AnalogOutputExponentialSignalFormChangeCommand : AnalogOutputChangeCommand
  {
  }

  internal class AnalogOutputTriangleChangeCommand : AnalogOutputChangeCommand
  {
    public double DutyCycle { get; set; }
  }

  internal class AnalogOutputSquareSignalChangeCommand : AnalogOutputChangeCommand
  {
    public double DutyCycle { get; set; }
  }

  internal class AnalogOutputExecuteStepCommand : AnalogOutputCommand
  {
    /// <summary>
    /// Execute yields the executing step line; every other value gives the plain step line.
    /// </summary>
    public StepMode StepMode { get; set; }
  }

  internal class AnalogOutputOnOffCommand : AnalogOutputCommand
  {
    public bool On { get; set; }
    public bool OnZeroCrossing { get; set; }
    /// <summary>
    /// The default empty collection switches every output at once instead of listed channels.
    /// </summary>
    public IReadOnlyCollection<Channel> Channels { get; set; } = new List<Channel>();
    public Channel ReferenceChannel { get; set; }
  }

  internal class AnalogOutputMixModeCommand : AnalogOutputCommand
  {
    public AnalogOutputMixModeCommand(Channel channel)
    {
      Channel = channel;
    }

    public Channel Channel { get; }
    public MixMode MixMode { get; set; }
  }

  internal class AnalogOutputPeriodeTimeChangeCommand : AnalogOutputChangeCommand
  {
    public double PeriodeTime { get; set; }
  }

  internal class AnalogOutputPhaseChangeCommand : AnalogOutputChangeCommand
  {
    public double Phase { get; set; }
  }

  internal class AnalogOutputPhaseModeChangeCommand : AnalogOutputCommand
  {
    public PhaseMode PhaseMode { get; set; }
    /// <summary>
    /// Must be set when PhaseMode is DifferentialWithReference, or building the command throws.
    /// </summary>
    public Channel ReferenceChannel { get; set; }
  }

  internal class AnalogOutputSaveRestoreCommand : AnalogOutputCommand
  {
    public bool Save { get; set; }
  }

  internal class AnalogOutputSignalFormChangeCommand : AnalogOutputCommand
  {
    /// <summary>
    /// Channel is read from signal.Parent once, here; a null signal throws NullReferenceException.
    /// </summary>
    public AnalogOutputSignalFormChangeCommand(Signal signal)
    {
      Signal = signal;
      Channel = signal.Parent;
    }

    public Signal Signal { get; }
    public Channel Channel { get; }
  }

  internal class AnalogOutputDCSignalFormChangeCommand : AnalogOutputCommand
  {
    public AnalogOutputDCSignalFormChangeCommand(Signal signal)
    {
      Signal = signal;
      Channel = signal.Parent;
    }

    public Signal Signal { get; }
    public Channel Channel { get; }
  }

  internal class AnalogOutputSynchronizeToExternalSourceCommand : AnalogOutputCommand
  {
    public bool On { get; set; }
    /// <summary>
    /// Selects the '-' slope instead of '+', and is only used when On is true.
    /// </summary>
    public bool NegativeSlope { get; set; }
  }

  internal class AnalogOutputZeroComponentCommand : AnalogOutputCommand
  {
    public AnalogOutputZeroComponentCommand(AnalogOutputTuple analogOutputTuple, double zeroComponent)
    {
      AnalogOutputTuple = analogOutputTuple;
      ZeroComponent = zeroComponent;
    }

    public AnalogOutputTuple AnalogOutputTuple { get; }
    public double ZeroComponent { get; }
  }
}
