/*
 * Allocates and downloads user-defined waveforms before their commands are turned into lines.
 * PrepareUserSignalsAsync groups commands by UserSignalForm and asks the engine for one number per
 * form that has sample values. It writes the returned number into every command of that form,
 * scales the samples to shorts and queues them for download under that number. Allocation is
 * awaited first because the download is keyed by the allocated numbers, and an empty list returns
 * at once without any engine call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
  internal class AnalogOutputUserSignalCommandGeneration
  {
    private readonly UserSignalEngineCommands userSignalEngineCommands;

    public AnalogOutputUserSignalCommandGeneration(UserSignalEngineCommands userSignalEngineCommands)
    {
      this.userSignalEngineCommands = userSignalEngineCommands;
    }

    public async Task PrepareUserSignalsAsync(IReadOnlyList<AnalogOutputUserSignalChangeCommand> commands)
    {
      if (!commands.Any())
        return;

      var userSignals = commands.GroupBy(command => command.UserSignalForm)
        .Select(g => new { UserSignalForm = g.Key, Commands = g }).ToArray();

      // Only forms that have a sample-values command are requested, keyed by the form itself, with
      // the sample count of the first such command.
      var sampleValuesCounts = new Dictionary<object, int>();
      foreach (var us in userSignals)
      {
        var first = us.Commands.OfType<AnalogOutputUserSignalSampleValuesCommand>().FirstOrDefault();
        if (first != null)
          sampleValuesCounts.Add(us.UserSignalForm, first.SampleValues.Count);
      }

      var userSignalNumbers = await userSignalEngineCommands.QueueAllocationUserSignalsAsync(sampleValuesCounts);

      var uploadCommand = new Dictionary<int, short[]>();
      foreach (var item in userSignalNumbers)
      {
        // Each number the engine returns must map back to a form in this batch, and that form's
        // group must hold both a sample-values and an amplitude command, since First throws
        // otherwise.
        var userSignal = userSignals.First(us => (us.UserSignalForm == item.Key as UserSignalForm));

        foreach (var command in userSignal.Commands)
        {
          command.UserSignalNumber = item.Value;
        }

        var values = new List<short>();
        var values2 = userSignal.Commands.OfType<AnalogOutputUserSignalSampleValuesCommand>().First();
        var amplitude = userSignal.Commands.OfType<AnalogOutputUserSignalAmplitudeCommand>().First();
        foreach (var value in values2.SampleValues)
        {
          // Scales so that a sample equal to Amplitude maps to short.MaxValue; e.g. Amplitude 10
          // and sample 5 give 5 * 32767 / 10 = 16383.5, which the cast truncates to 16383.
          values.Add((short)(value * short.MaxValue / amplitude.Amplitude));
        }

        // Add throws if two forms come back with the same number.
        uploadCommand.Add(item.Value, values.ToArray());
      }

      await userSignalEngineCommands.QueueDownloadUserSignalsAsync(uploadCommand);
    }
  }
}
