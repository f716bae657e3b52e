/*
 * Builds the eDSI traveling-wave command list for one port and sends it as a single batch through
 * the engine's task queue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using SC = Velteto.TestSetControl.Foundation.SC;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    internal class TravelingWaveCommands
    {
        private readonly IEngine engine;
        public TravelingWaveCommands(IEngine engine)
        {
            this.engine = engine;
        }

        public Task QueueConfigureChannelCommandsAsync(int port, IReadOnlyList<TravelingWaveChannel> channels)
        {
            var commands = new List<string>();
            // The reset for the port always comes first in the batch, ahead of every add command.
            commands.Add(SC.Format("edsi({0}):tw:reset", port));
            foreach (var channel in channels)
            {
                foreach (var pulse in channel.TravelingWavePulses)
                {
                    // Each pulse adds one command: i(n) for current channels and v(n) for any
                    // other signal type. Example: port 2, voltage channel 3, amplitude 100 and
                    // offset -5 give an edsi(2):tw:v(3):add command carrying 100 and -5.
                    if (channel.SignalType == SignalType.Current)
                    {
                        commands.Add(SC.Format("edsi({0}):tw:i({1}):add({2}, {3})", port, channel.ChannelIndex, pulse.Amplitude, pulse.Offset));
                    }
                    else
                    {
                        commands.Add(SC.Format("edsi({0}):tw:v({1}):add({2}, {3})", port, channel.ChannelIndex, pulse.Amplitude, pulse.Offset));
                    }
                }
            }

            // Channels without pulses add nothing; with no pulses at all the batch is only the
            // reset.
            return engine.EnqueueTask(client => client.Exec(commands.ToArray()));
        }
    }
}
