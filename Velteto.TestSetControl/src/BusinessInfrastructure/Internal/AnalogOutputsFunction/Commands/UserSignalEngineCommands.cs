/*
 * Queues user signal work on an IEngine. One task frees and allocates user signal resources and
 * maps each caller key to the returned id. The other converts 16-bit samples to bytes and sends
 * them per resource id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using static Velteto.TestSetControl.Foundation.SC;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
    internal class UserSignalEngineCommands
    {
        private readonly IEngine engine;

        public UserSignalEngineCommands(IEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Both loops enumerate the same unmodified dictionary, so the nth allocation reply lines
        /// up with the nth key. An empty input sends only the free command and returns an empty
        /// array.
        /// </summary>
        public Task<IEnumerable<KeyValuePair<object, int>>> QueueAllocationUserSignalsAsync(Dictionary<object, int> userSignals)
        {
            return engine.EnqueueTask<IEnumerable<KeyValuePair<object, int>>>(client =>
            {
                var allocatedUserSignals = new Dictionary<object, int>();
                // This free command must stay first. The result parsing below skips index 0,
                // so it relies on the same number of responses as commands, in order.
                var commands = new List<string> {"out:user:free"};
                foreach (var userSignal in userSignals)
                {
                    commands.Add(Format("out:user:alloc?({0})", userSignal.Value));
                }
                var result = client.Exec(commands);
                // The index starts at 1, past the free reply, and the second response is read as the
                // id for the first allocation.
                var i = 1;
                foreach (var userSignal in userSignals)
                {
                    // The first field of each parsed reply becomes the integer resource id.
                    var resourceId = ParseInt(ParseResult(result[i++])[0]);
                    allocatedUserSignals.Add(userSignal.Key, resourceId);
                }

                return allocatedUserSignals.ToArray();
            });
        }

        public Task QueueDownloadUserSignalsAsync(Dictionary<int, short[]> samples)
        {
            return engine.EnqueueTask(client =>
            {
                foreach (var sample in samples)
                {
                    // Two bytes per 16-bit sample; three samples give six bytes.
                    var byteSamples = new byte[sample.Value.Length * 2];
                    for (var i = 0; i < sample.Value.Length; i++)
                    {
                        // BitConverter follows the machine's byte order, so on little-endian hosts
                        // the low byte is written first.
                        var bytes = System.BitConverter.GetBytes(sample.Value[i]);
                        byteSamples[i * 2] = bytes[0];
                        byteSamples[i * 2 + 1] = bytes[1];
                    }

                    // Sends the resource id and the byte count, e.g. 7 and 6 give out:user:app(7,
                    // ext, 6), before Upload sends the bytes themselves.
                    client.Exec(Format("out:user:app({0}, ext, {1})", sample.Key, byteSamples.Length));
                    client.Upload(DataType.UserSignalData, byteSamples);
                }
            });
        }
    }
}
