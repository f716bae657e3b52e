/*
 * Turns each trigger command into one "out:tw:trig(time)" string in input order using SC.Format;
 * an empty input gives an empty array.
 */
using System.Collections.Generic;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    static class TravelingWaveCommandGeneration
    {
        public static IReadOnlyList<string> BuildCommands
            (IReadOnlyList<TravelingWaveTriggerCommand> commands)
        {
            var cmdList = new List<string>();
            foreach (var command in commands)
            {
                cmdList.Add(SC.Format("out:tw:trig({0})", command.TriggerTime));
            }
            return cmdList.ToArray();
        }
    }
}
