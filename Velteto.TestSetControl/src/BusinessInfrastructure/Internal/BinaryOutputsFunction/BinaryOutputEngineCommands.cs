using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Methods that return commands for engine requests that relate to binary outputs.
    /// </summary>
    internal class BinaryOutputEngineCommands
    {
        private readonly IEngine engine;
        private readonly List<BinaryOutput> outputsCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputEngineCommands"/> class.
        /// </summary>
        /// <param name="engine">The engine.</param>
        public BinaryOutputEngineCommands(IEngine engine)
        {
            this.engine = engine;
            outputsCache = new List<BinaryOutput>();
        }

        /// <summary>
        /// Queues the command to get the available binary outputs.
        /// </summary>
        /// <param name="virtualOutputs">if set to <c>true</c> virtual outputs should be considered.</param>
        /// <returns>The task with the result containing the available binary outputs.</returns>
        public Task<IReadOnlyList<IBinaryOutput>> QueueGetAvailableBinaryOutputsAsync(bool virtualOutputs)
        {
            return engine.EnqueueTask<IReadOnlyList<IBinaryOutput>>((client) => GetAvailableBinaryOutputs(client, virtualOutputs));
        }

        /// <summary>
        /// Gets the available binary outputs.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="virtualOutputs">if set to <c>true</c> virtual outputs should be considered.</param>
        /// <returns>The available binary outputs.</returns>
        private IReadOnlyList<BinaryOutput> GetAvailableBinaryOutputs(IEngineClient client, bool virtualOutputs)
        {
            var outputs = new List<BinaryOutput>();

            // All five queries go in one Exec call and their answers come back in the same order,
            // which the result indexes below rely on.
            string[] result = client.Exec("out:bin:cfg?" + (virtualOutputs ? "(ext)" : ""),
                                          SC.Format("sys:res:get?({0}, {1})", 1, (int)ResourceGroup.BinaryOutputs),
                                          SC.Format("sys:res:get?({0}, {1})", 2, (int)ResourceGroup.BinaryOutputs),
                                          SC.Format("sys:res:get?({0}, {1})", 1, (int)ResourceGroup.BinaryInputs),
                                          SC.Format("sys:res:get?({0}, {1})", 2, (int)ResourceGroup.BinaryInputs)
                                          );

            // Number of modules
            int nrOfModules = result[0].ParseResult()[0].ParseInt();

            // Lists of indexes of binary outputs and inputs
            int[] resourceOutputs = result[1].ParseResult().Select(SC.ParseInt).ToArray();
            // Indexes 3 and 2 are taken deliberately out of order: result[2] is resource list 2 of
            // the outputs, result[3] list 1 of the inputs.
            int[] resourceInputs = result[3].ParseResult().Select(SC.ParseInt).ToArray();
            int[] resourceVirtualOutputs = result[2].ParseResult().Select(SC.ParseInt).ToArray();
            int[] resourceVirtualInputs = result[4].ParseResult().Select(SC.ParseInt).ToArray();

            // Module numbers on the device start at 1, so module m is at result[m - 1] below.
            result = client.Exec(Enumerable.Range(1, nrOfModules).Select(i => SC.Cmd($"out:bin({i}):cfg?")).ToArray());

            #region binary outputs per module query

            var outputBinModuleQueries = new List<string>();
            for (int module = 0; module < nrOfModules; ++module)
            {
                // The first field of each module answer is its group count, and one query per
                // group is built here so every group config is fetched in a single batch.
                int nrOfOutputs = result[module].ParseResult()[0].ParseInt();
                for (int output = 0; output < nrOfOutputs; ++output)
                {
                    outputBinModuleQueries.Add($"out:bin({module + 1}:{output + 1}):cfg?");
                }
            }

            // Answers arrive in the same module-then-group order as the queries, which is why
            // outputOffset can walk through them sequentially.
            var outputBinPerModuleResults = client.Exec(outputBinModuleQueries);

            #endregion

            // Records the first module whose config is marked virtual; later modules keep that
            // same value.
            int firstVirtualModuleIndex = -1;
            int outputOffset = 0;
            for (int module = 1; module <= nrOfModules; ++module)
            {
                // Format of answer:   { nrOfOutputs },{ virtualMark },{ h },{ Lock },{ configPos },{ freq }
                var moduleResult = result[module - 1].ParseResult();

                int nrOfOutputs = moduleResult[0].ParseInt();
                bool isVirtual = moduleResult[1] == "virtual";

                if (firstVirtualModuleIndex == -1 & isVirtual)
                {
                    firstVirtualModuleIndex = module;
                }

                // This is here because outputIndexWitinGroup + its id need to be parsed
                // and this is easier way how to simulate it
                int outputIndexWitinGroup = 0;
                for (int outputGroup = 1; outputGroup <= nrOfOutputs; ++outputGroup)
                {
                    // outputOffset must advance for every group, including ones skipped below, or
                    // later groups would read the wrong answer.
                    var outputGroupResult = outputBinPerModuleResults[outputOffset++].ParseResult();
                    int outputGroupNrOfOutputs = outputGroupResult[0].ParseInt();
                    // Any group kind other than "binout" is treated as binary inputs.
                    var outputResourceGroup = outputGroupResult[4] == "binout" ? ResourceGroup.BinaryOutputs : ResourceGroup.BinaryInputs;
                    int outputResourceIndex = outputGroupResult[5].ParseInt();
                    // A group is kept only if its resource index appears in one of the reported
                    // resource lists for that kind.
                    bool resourceIndexPresent = outputResourceGroup == ResourceGroup.BinaryOutputs
                        ? (resourceOutputs.Contains(outputResourceIndex) || resourceVirtualOutputs.Contains(outputResourceIndex))
                        : (resourceInputs.Contains(outputResourceIndex) || resourceVirtualInputs.Contains(outputResourceIndex));

                    for (int bit = 1; bit <= outputGroupNrOfOutputs; ++bit)
                    {
                        if (resourceIndexPresent)
                        {
                            var output = GetBinaryOutput(
                                module,
                                outputGroup,
                                bit,
                                outputIndexWitinGroup,
                                new Resource(outputResourceGroup, outputResourceIndex),
                                isVirtual,
                                firstVirtualModuleIndex);

                            outputs.Add(output);
                        }

                        // Counted for every bit, even skipped ones, so the index within the module
                        // stays aligned with the device bitmask; e.g. with groups of 4 and 2 bits
                        // the second group starts at 4.
                        outputIndexWitinGroup++;
                    }
                }
            }

            return outputs;
        }

        /// <summary>
        /// Creates or gets from cache a binary output instance with specified configuration.
        /// </summary>
        /// <param name="moduleIndex">Index of the module.</param>
        /// <param name="groupIndex">Index of the group.</param>
        /// <param name="outputIndex">Index of the output.</param>
        /// <param name="bitmaskIndex">Index of the bitmask.</param>
        /// <param name="resource">The resource.</param>
        /// <param name="isVirtual">if set to <c>true</c> the instance is virtual.</param>
        /// <param name="firstVirtualModuleIndex">Index of the first virtual module.</param>
        /// <returns>The <see cref="BinaryOutput"/> instance.</returns>
        private BinaryOutput GetBinaryOutput(int moduleIndex, int groupIndex, int outputIndex, int bitmaskIndex, Resource resource, bool isVirtual, int firstVirtualModuleIndex)
        {
            // The cache is shared by every query, so lookups and inserts are serialized to keep
            // ids unique.
            lock (outputsCache)
            {
                // The cache key is module, group and output only; a cached instance keeps the
                // resource and virtual flag it was first created with.
                var existingOutput = outputsCache.SingleOrDefault(x =>
                    x.ModuleIndex == moduleIndex &&
                    x.GroupIndex == groupIndex &&
                    x.OutputIndex == outputIndex);

                if (existingOutput == null)
                {
                    existingOutput = new BinaryOutput(
                        outputsCache.Count,
                        moduleIndex,
                        groupIndex,
                        outputIndex,
                        bitmaskIndex,
                        resource,
                        isVirtual,
                        firstVirtualModuleIndex);

                    outputsCache.Add(existingOutput);
                }
                return existingOutput;
            }
        }

        /// <summary>
        /// Queues the command to get the state of given binary outputs.
        /// </summary>
        /// <param name="binaryOutputs">The binary outputs.</param>
        /// <returns>The task with the result containing the state of given binary outputs, grouped
        /// by module.</returns>
        public Task<IReadOnlyList<BinaryOutputState>> QueueGetStateBinaryOutputsAsync(
            IEnumerable<BinaryOutput> binaryOutputs)
        {
            return engine.EnqueueTask<IReadOnlyList<BinaryOutputState>>((client) =>
            {
                var binaryOutputStates = new List<BinaryOutputState>();
                // Materialized so that the i-th answer lines up with the i-th module group.
                var groupedBinaryOutputs = binaryOutputs.GroupBy(b => b.ModuleIndex).ToArray();
                var queryResults = client.Exec(groupedBinaryOutputs
                    .Select(g => SC.Format("out:bin({0}):get?", g.Key)).ToArray());

                for (int i = 0; i < queryResults.Length; ++i)
                {
                    uint bitmask = queryResults[i].ParseResult()[0].ParseUInt();
                    foreach (var binaryOutput in groupedBinaryOutputs[i])
                    {
                        // Bits are read zero-based here, while switch commands send BitmaskIndex +
                        // 1.
                        var isClosed = SC.IsBitSet(bitmask, binaryOutput.BitmaskIndex);
                        binaryOutputStates.Add(new BinaryOutputState(binaryOutput, isClosed));
                    }
                }

                return binaryOutputStates;
            });
        }
    }
}
