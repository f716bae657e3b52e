/*
 * Turns a list of analog-output command objects into text command lines, one string per emitted
 * line. BuildCommands first collects every non-step change command, then passes each input command
 * to BuildCommand together with a shared processedCommands list. Non-step change commands for the
 * same signal are merged into a single line at the position of the first of them, and the later
 * ones yield null and are filtered out. Step changes, signal-form changes and the mode, on/off,
 * mix, sync, save and zero-component commands each map to their own line, while user-signal
 * amplitude and sample-value commands produce no line. An unrecognized command type throws
 * NotSupportedException.
 */
using Velteto.TestSetControl.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal static class AnalogOutputCommandGeneration
  {
    public static IReadOnlyList<string> BuildCommands(IReadOnlyList<AnalogOutputCommand> commands)
    {
      // Step changes are left out here because BuildCommand emits each of them on its own line;
      // only the rest are grouped per signal.
      var allChangeCommands = commands.OfType<AnalogOutputChangeCommand>().Where(x => !x.Step).ToArray();
      var processedCommands = new List<AnalogOutputChangeCommand>();

      // ToArray enumerates in input order, so processedCommands fills as the list is walked;
      // BuildCommand's merging relies on the same list being passed for every command of one
      // batch.
      return commands.Select(x => BuildCommand(x, allChangeCommands, processedCommands))
        .Where(x => x is not null).ToArray();
    }

    /// <summary>
    /// Returns null for a change command already merged into an earlier line and for user-signal
    /// amplitude and sample-value commands, so callers must skip nulls.
    /// </summary>
    public static string BuildCommand(AnalogOutputCommand command, IReadOnlyList<AnalogOutputChangeCommand> allChangeCommands, List<AnalogOutputChangeCommand> processedCommands)
    {
      // Appends ":sig(2)" only when the signal's SignalIndex is 2; any other index addresses the
      // channel without a signal suffix.
      string GetFirstPart(AnalogOutputSignalFormChangeCommand x) =>
        SC.Cmd($"out:ana:{x.Channel.ToCmd()}") + (x.Signal.SignalIndex == 2 ? ":sig(2)" : "");

      string GetSignalPart(Signal signal) =>
        $"{signal.Parent.ToCmd()}" + (signal.SignalIndex == 2 ? ":sig(2)" : "");

      if (command is AnalogOutputChangeCommand changeCommand)
      {
        // A step change gets its own line with ", step" inside the value part, e.g. an amplitude
        // step gives "out:ana:<signal>:a(<amplitude>, step)"; only amplitude, phase and frequency
        // can be stepped, and any other change type reaches the throw below.
        if (changeCommand.Step)
        {
          string? part = null;
          var signal = GetSignalPart(changeCommand.Signal);
          if (changeCommand is AnalogOutputAmplitudeChangeCommand a)
            part = SC.Format("a({0}, step)", a.Amplitude);
          else if (changeCommand is AnalogOutputPhaseChangeCommand p)
            part = SC.Format("p({0}, step)", p.Phase);
          else if (changeCommand is AnalogOutputFrequencyChangeCommand f)
            part = SC.Format("f({0}, step)", f.Frequency);

          if (part is null)
            throw new NotSupportedException(command.GetType().Name);

          return SC.Format("out:ana:{0}:", signal) + part;
        }

        // The first change command for a signal already added all commands for that signal, so the
        // later ones produce no line.
        if (processedCommands.Contains(changeCommand))
          return null;

        // Gathers every non-step change for the same signal from the whole batch, not just the
        // ones after this command.
        var commands = allChangeCommands.Where(x => x.Signal == changeCommand.Signal).ToArray();
        processedCommands.AddRange(commands);

        // SingleOrDefault throws InvalidOperationException if the batch holds two non-step changes
        // of the same kind for one signal, so at most one of each kind per signal is allowed.
        var amplitude = commands.OfType<AnalogOutputAmplitudeChangeCommand>().SingleOrDefault();
        var phase = commands.OfType<AnalogOutputPhaseChangeCommand>().SingleOrDefault();
        var frequency = commands.OfType<AnalogOutputFrequencyChangeCommand>().SingleOrDefault();
        var harmonicChange = commands.OfType<AnalogOutputHarmonicChangeCommand>().SingleOrDefault();
        var squareChange = commands.OfType<AnalogOutputSquareSignalChangeCommand>().SingleOrDefault();
        var triangleChange = commands.OfType<AnalogOutputTriangleChangeCommand>().SingleOrDefault();
        var exponentialChange =
          commands.OfType<AnalogOutputExponentialSignalFormChangeCommand>().SingleOrDefault();
        var periodeChange = commands.OfType<AnalogOutputPeriodeTimeChangeCommand>().SingleOrDefault();

        var parts = new List<string>();
        var signalPart = GetSignalPart(changeCommand.Signal);

        // Only one waveform part is emitted, with the priority exponential, harmonic, triangle,
        // square; a lower-priority waveform change in the same group is dropped.
        if (exponentialChange != null)
          parts.Add("wav(exp)");
        else if (harmonicChange != null)
          parts.Add(BuildHarmonicSignalPart(harmonicChange));
        else if (triangleChange != null)
          parts.Add(SC.Format("wav(tri, {0})", triangleChange.DutyCycle));
        else if (squareChange != null)
          parts.Add(SC.Format("wav(square, {0})", squareChange.DutyCycle));

        // Parts keep a fixed order whatever the input order: waveform, a, p, f, t. For example, an
        // amplitude change and a frequency change for the same signal become one line ending in
        // "a(<amplitude>);f(<frequency>)".
        if (amplitude != null)
          parts.Add(SC.Format("a({0})", amplitude.Amplitude));

        if (phase != null)
          parts.Add(SC.Format("p({0})", phase.Phase));

        if (frequency != null)
          parts.Add(SC.Format("f({0})", frequency.Frequency));

        if (periodeChange != null)
          parts.Add(SC.Format("t({0})", periodeChange.PeriodeTime));

        // Reached when the group holds only change types not listed above.
        if (!parts.Any())
          throw new NotSupportedException(command.GetType().Name);

        return SC.Format("out:ana:{0}:", signalPart) + string.Join(";", parts);
      }

      if (command is AnalogOutputPhaseModeChangeCommand pm)
        return BuildPhaseMode(pm);
      if (command is AnalogOutputOnOffCommand oo)
        return BuildOnOffCommand(oo);
      if (command is AnalogOutputClearCommand)
        return "out:ana:clr";
      if (command is AnalogOutputExecuteStepCommand es)
        return es.StepMode == StepMode.Execute ? "out:ana:step(exec)" : "out:ana:step";
      if (command is AnalogOutputSaveRestoreCommand sr)
        return sr.Save ? "out:ana:save" : "out:ana:restore";
      if (command is AnalogOutputMixModeCommand mm)
        return BuildMixModeCommand(mm);
      // '-' selects the negative slope and '+' the positive one; switching off ignores
      // NegativeSlope.
      if (command is AnalogOutputSynchronizeToExternalSourceCommand se)
        return se.On ? SC.Cmd($"out:ana:sync(ext, {(se.NegativeSlope ? '-' : '+')})") : "out:ana:sync(off)";
      if (command is AnalogOutputZeroComponentCommand zc)
        return BuildZeroComponentCommand(zc);

      if (command is AnalogOutputSinusSignalFormChangeCommand sinus)
        return SC.Cmd($"{GetFirstPart(sinus)}:wav(sin)");
      // The DC command type does not derive from AnalogOutputSignalFormChangeCommand, so
      // GetFirstPart cannot take it and the prefix is built inline with the same ":sig(2)" rule.
      if (command is AnalogOutputDCSignalFormChangeCommand dc)
      {
        return SC.Cmd($"out:ana:{dc.Channel.ToCmd()}") + (dc.Signal.SignalIndex == 2 ? ":sig(2):wav(dc)" : ":wav(dc)");
      }
      // UserSignalNumber is assigned in PrepareUserSignalsAsync; if that has not run for this
      // command, the property still holds 0.
      if (command is AnalogOutputPeriodicUserSignalFormChangeCommand userSignal)
        return SC.Cmd($"{GetFirstPart(userSignal)}:wav(user, {userSignal.UserSignalNumber})");
      if (command is AnalogOutputTransientSignalFormChangeCommand transientSignal)
        return SC.Cmd($"{GetFirstPart(transientSignal)}:wav(user, {transientSignal.UserSignalNumber}, single)");

      // These carry the data that PrepareUserSignalsAsync uploads, so no command line is produced
      // for them.
      if (command is AnalogOutputUserSignalAmplitudeCommand || command is AnalogOutputUserSignalSampleValuesCommand)
        return null;

      if (command is AnalogOutputCpolSignalFormChangeCommand cpol)
      {
        // PhaseIndex 1, 2, 3 or null each select a fixed waveform string, and any other value
        // throws NotSupportedException; the frequency part appended below is the same fixed value
        // in every case.
        var cpolData = cpol.PhaseIndex switch
        {
          1 => "wav(sum,1, 2,0.25,0, 3,0.1111,0, 4,0.095, -30, 5,0.02, 30)",
          2 => "wav(sum,1, 2,0.25,0, 3,0.1111,0, 4,0.02,  -30, 5,0.06, 30)",
          3 => "wav(sum,1, 2,0.25,0, 3,0.1111,0, 4,0.095,  30, 5,0.02,-30)",
          null => "wav(sum,1, 2,0.25,0, 3,0.1111,0, 4,0.0625,  0, 5,0.04,  0)",
          _ => throw new NotSupportedException($"CPOL phase number not supported: {cpol.PhaseIndex.ToString()}")
        };

        return SC.Cmd($"{GetFirstPart(cpol)}:{cpolData};f(52.6315789)");
      }

      throw new NotSupportedException(command.GetType().Name);
    }

    /// <summary>
    /// Produces "wav(sumcorr,&lt;frequency&gt;,0," followed by one "index,amplitude factor,phase"
    /// triple per harmonic, all comma-separated.
    /// </summary>
    private static string BuildHarmonicSignalPart(AnalogOutputHarmonicChangeCommand info) =>
      SC.Format("wav(sumcorr,{0},0,{1})", info.Frequency, string.Join(",", info.HarmonicInfos.Select(x => SC.Cmd($"{x.HarmonicIndex},{x.AmplitudeFactor},{x.Phase}"))));

    /// <summary>
    /// Addresses the output by its signal type and triple number, e.g.
    /// "out:ana:&lt;type&gt;(&lt;triple&gt;):zero(&lt;value&gt;)".
    /// </summary>
    private static string BuildZeroComponentCommand(AnalogOutputZeroComponentCommand info)
    {
      var tuple = info.AnalogOutputTuple;
      var type = tuple.SignalType.ToCmd();
      var cmd = SC.Format("{0}({1})", type, tuple.TripleNumber);

      return SC.Format("out:ana:{0}:zero({1})", cmd, info.ZeroComponent);
    }

    /// <summary>
    /// Any MixMode value outside the five mapped ones throws NotSupportedException.
    /// </summary>
    private static string BuildMixModeCommand(AnalogOutputMixModeCommand info)
    {
      var mixMode = info.MixMode switch
      {
        MixMode.Add => "mix(add)",
        MixMode.Multiply => "mix(mult)",
        MixMode.Signal1 => "mix(sig(1))",
        MixMode.Signal2 => "mix(sig(2))",
        MixMode.Off => "mix(off)",
        _ => throw new NotSupportedException(info.MixMode.ToString())
      };

      return SC.Cmd($"out:ana:{info.Channel.ToCmd()}:{mixMode}");
    }

    /// <summary>
    /// With no channels, the whole output is switched on or off. With channels, the zero-crossing
    /// form is used only when switching off, so OnZeroCrossing is ignored when On is true.
    /// </summary>
    private static string BuildOnOffCommand(AnalogOutputOnOffCommand info)
    {
      if (info.Channels.Any())
      {
        var channels = string.Join(",", info.Channels.Select(x => x.ToCmd()));

        if (info.OnZeroCrossing && !info.On)
          return SC.Format("out:ana:off(zcross,{0})", channels);
        return SC.Format("out:ana:{0}:" + (info.On ? "on" : "off"), channels);
      }

      return "out:ana:" + (info.On ? "on" : "off");
    }

    /// <summary>
    /// DifferentialWithReference needs ReferenceChannel; a null one throws
    /// InvalidOperationException before any string is built.
    /// </summary>
    private static string BuildPhaseMode(AnalogOutputPhaseModeChangeCommand info)
    {
      return info.PhaseMode switch
      {
        PhaseMode.Absolute => "out:ana:pmode(timeabs)",
        PhaseMode.Differential => "out:ana:pmode(diff)",
        PhaseMode.DifferentialWithReference => SC.Format("out:ana:pmode(diff({0}))",
          (info.ReferenceChannel ?? throw new InvalidOperationException("ReferenceChannel must be set for DifferentialWithReference")).ToCmd()),
        _ => throw new NotSupportedException(info.PhaseMode.ToString())
      };
    }
  }
}
