/*
 * Builds and sends the text commands that discover binary inputs, write and read their
 * configuration, and read their live open or closed state. Each public method hands a closure to
 * the engine's task queue, so nothing is sent until the engine runs it with a client, and the
 * returned task completes with the parsed replies. Replies are matched to queries purely by their
 * position in the command array, so the order in which commands are built and the order in which
 * replies are read must stay in step. Discovery hands out BinaryInput objects from a shared cache,
 * and the bitmask index set there is the bit the state query later tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    internal class BinaryInputEngineCommands
    {
        private readonly IEngine engine;
        /// <summary>
        /// Only grows. An entry's first constructor argument is the list count at the moment it was
        /// added, so each cached input gets a distinct running number.
        /// </summary>
        private readonly List<BinaryInput> inputsCache;

        public BinaryInputEngineCommands(IEngine engine)
        {
            this.engine = engine;
            this.inputsCache = new List<BinaryInput>();
        }

        /// <summary>
        /// Both flags are captured by the closure and take effect only when the queued task runs.
        /// </summary>
        public Task<IReadOnlyList<IBinaryInput>> QueueGetAvailableBinaryInputsAsync(bool virtualInputs, bool lockedInputsToo)
        {
            return this.engine.EnqueueTask<IReadOnlyList<IBinaryInput>>(client => GetAvailableBinaryInputs(client, virtualInputs, lockedInputsToo));
        }

        /// <summary>
        /// Runs three rounds of queries: the overall configuration and four resource lists, then
        /// one query per module, then one per group. Inputs are emitted in module, group, input
        /// order.
        /// </summary>
        private IReadOnlyList<IBinaryInput> GetAvailableBinaryInputs(IEngineClient client, bool virtualInputs, bool lockedInputsToo)
        {
            List<BinaryInput> list = new List<BinaryInput>();

            // Reply 0 is the overall configuration. Replies 1 to 4 are resource lists, queried
            // with argument 1 and 2, first for the input resource group and then for the output
            // resource group.
            string[] results = client.Exec(new[]
                                           {
                                               $"inp:bin:cfg?{(virtualInputs ? "(ext)" : "")}", SC.Format("sys:res:get?({0}, {1})", 1, (int)(ResourceGroup.BinaryInputs)), SC.Format("sys:res:get?({0}, {1})", 2, (int)(ResourceGroup.BinaryInputs)),
                                               SC.Format("sys:res:get?({0}, {1})", 1, (int)(ResourceGroup.BinaryOutputs)), SC.Format("sys:res:get?({0}, {1})", 2, (int)(ResourceGroup.BinaryOutputs))
                                           });
            // The first field of reply 0 is the module count. For example, 2 means modules 1 and 2
            // are queried next.
            int modulesCount = SC.ParseInt(SC.ParseResult(results[0])[0]);
            // Bricks from query 1 and query 2 are kept apart per group, since input and output
            // bricks may share numbers.
            int[] lockedBricks = SC.ParseResult(results[1]).Select(SC.ParseInt).ToArray();
            int[] ownedBricks = SC.ParseResult(results[2]).Select(SC.ParseInt).ToArray();
            int[] lockedOutputBricks = SC.ParseResult(results[3]).Select(SC.ParseInt).ToArray();
            int[] ownedOutputBricks = SC.ParseResult(results[4]).Select(SC.ParseInt).ToArray();

            // Modules are numbered from 1. The first field of each reply is that module's group
            // count, and its second field is compared with "virtual".
            results = client.Exec(Enumerable.Range(1, modulesCount).Select(i => SC.Cmd($"inp:bin({i}):cfg?")).ToArray());

            List<string> cmds = new List<string>();

            for (int i = 0; i < results.Length; i++)
            {
                int groupsCount = SC.ParseInt(SC.ParseResult(results[i])[0]);

                for (int j = 0; j < groupsCount; j++)
                {
                    // Commands are flattened module by module and then group by group. results2 is
                    // read back in this same order.
                    cmds.Add(SC.Format("inp:bin({0}:{1}):cfg?", i + 1, j + 1));
                }
            }

            IList<string> results2 = client.Exec(cmds);
            // Running position in results2. It advances once per group in the same nesting as the
            // commands above, so both loops must keep the same order.
            int inputIndex = 0;

            for (int m = 1; m <= modulesCount; m++)
            {
                string[] moduleConfig = SC.ParseResult(results[m - 1]);
                int groupCount = SC.ParseInt(moduleConfig[0]);
                bool isVirtual = moduleConfig[1] == "virtual";
                // Restarts at 0 for each module and counts every input of every group in that
                // module. For example, with two groups of 8, the second group's first input gets
                // index 8.
                int bitmaskIndex = 0;

                for (int g = 1; g <= groupCount; g++)
                {
                    string[] groupConfig = SC.ParseResult(results2[inputIndex++]);
                    int binaryInputs = SC.ParseInt(groupConfig[0]);
                    // Field 8 chooses the resource group. Any value other than "bininp" is treated
                    // as outputs, and field 9 is the brick number looked up in that group's lists.
                    ResourceGroup resourceGroup = groupConfig[8] == "bininp" ? ResourceGroup.BinaryInputs : ResourceGroup.BinaryOutputs;
                    int brickIndex = SC.ParseInt(groupConfig[9]);
                    // An input counts as locked if its brick shows up in either resource list of its group.
                    bool locked = resourceGroup == ResourceGroup.BinaryInputs
                                      ? lockedBricks.Contains(brickIndex) || ownedBricks.Contains(brickIndex)
                                      : lockedOutputBricks.Contains(brickIndex) || ownedOutputBricks.Contains(brickIndex);

                    for (int b = 1; b <= binaryInputs; b++)
                    {
                        // With lockedInputsToo false, only inputs whose brick appears in one of
                        // their group's two resource lists are returned. With it true, every input
                        // is returned.
                        if (locked || lockedInputsToo)
                        {
                            BinaryInput binaryInput = GetBinaryInput(m, g, b, bitmaskIndex, new Resource(resourceGroup, brickIndex), isVirtual);
                            list.Add(binaryInput);
                        }

                        // Incremented for skipped inputs too, so that the index stays equal to the
                        // input's bit position in the module's state mask.
                        bitmaskIndex += 1;
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Cache lookup and insertion happen under one lock, so a module, group and input triple is
        /// never added twice. On a hit, the passed bitmask index, resource and virtual flag are
        /// ignored, and the object keeps the values from its first discovery.
        /// </summary>
        private BinaryInput GetBinaryInput(int moduleIndex, int groupIndex, int inputIndex, int bitmaskIndex, Resource resource, bool isVirtual)
        {
            lock (this.inputsCache)
            {
                BinaryInput res = this.inputsCache.SingleOrDefault(x => x.ModuleIndex == moduleIndex && x.GroupIndex == groupIndex && x.InputIndex == inputIndex);

                if (res == null)
                {
                    res = new BinaryInput(this.inputsCache.Count, moduleIndex, groupIndex, inputIndex, bitmaskIndex, resource, isVirtual);
                    this.inputsCache.Add(res);
                }

                return res;
            }
        }

        public Task QueueConfigureInputsAsync(IEnumerable<BinaryInputConfiguration> configurations)
        {
            // The caller's sequence is copied now, so the queued closure does not enumerate it
            // later.
            BinaryInputConfiguration[] configurationsClone = configurations.ToArray();

            return this.engine.EnqueueTask(client =>
                                           {
                                               List<string> commands = new List<string>();

                                               // Contact type, debounce and deglitch are per group.
                                               // Only the first configuration seen for each module
                                               // and group is applied, and later ones for the same
                                               // group are skipped here.
                                               foreach (BinaryInputConfiguration configuration in configurationsClone.Distinct(BinaryInputConfigGroupComparer.Instance))
                                               {
                                                   IBinaryInput input = configuration.BinaryInput;

                                                   // Undefined leaves the group's settings, including
                                                   // debounce and deglitch, untouched.
                                                   if (configuration.BinaryContactType != BinaryContactType.Undefined)
                                                   {
                                                       if (configuration.BinaryContactType == BinaryContactType.Dry)
                                                       {
                                                           // A dry contact is set with "pf" in place of a
                                                           // threshold.
                                                           commands.Add(SC.Format("inp:bin({0}:{1}):def(pf)", input.ModuleIndex, input.GroupIndex));
                                                       }
                                                       else if (configuration.BinaryContactType == BinaryContactType.Wet)
                                                       {
                                                           // A wet contact sends the threshold alone, and a
                                                           // load command is added only when InputLoad has a
                                                           // value.
                                                           commands.Add(SC.Format("inp:bin({0}:{1}):def({2})", input.ModuleIndex, input.GroupIndex, configuration.VoltageThreshold));

                                                           if (configuration.InputLoad.HasValue)
                                                           {
                                                               commands.Add(SC.Format("inp:bin({0}:{1}):load({2})", input.ModuleIndex, input.GroupIndex, configuration.InputLoad.Value));
                                                           }
                                                       }
                                                       else if (configuration.BinaryContactType == BinaryContactType.AC)
                                                       {
                                                           // For AC the second argument is five times the
                                                           // threshold. For example, a threshold of 10 gives
                                                           // def(10,50,ac).
                                                           commands.Add(SC.Format("inp:bin({0}:{1}):def({2},{3},ac)", input.ModuleIndex, input.GroupIndex, configuration.VoltageThreshold, configuration.VoltageThreshold * 5d));
                                                       }

                                                       // Debounce and deglitch follow the def command for
                                                       // every defined contact type.
                                                       commands.Add(SC.Format("inp:bin({0}:{1}):debounce({2})", input.ModuleIndex, input.GroupIndex, configuration.DebounceTime));
                                                       commands.Add(SC.Format("inp:bin({0}:{1}):deglitch({2})", input.ModuleIndex, input.GroupIndex, configuration.DeglitchTime));
                                                   }
                                               }

                                               // Names are set per input, so a second pass removes
                                               // duplicates with BinaryInputConfigComparer.Indexes.
                                               // A name command is added only where Name is
                                               // non-null, and the name passes through
                                               // SC.SecureString with 100.
                                               foreach (BinaryInputConfiguration config in configurationsClone.Distinct(BinaryInputConfigComparer.Indexes))
                                               {
                                                   IBinaryInput binaryInput = config.BinaryInput;

                                                   if (config.Name != null)
                                                   {
                                                       commands.Add(SC.Format("inp:bin({0}:{1}:{2}):name({3})", binaryInput.ModuleIndex, binaryInput.GroupIndex, binaryInput.InputIndex, SC.SecureString(config.Name, 100)));
                                                   }
                                               }

                                               // All group and name commands go out in a single
                                               // Exec call.
                                               client.Exec(commands);
                                           });
        }

        /// <summary>
        /// Sends four queries per input, always in the order name, def, debounce, deglitch, and
        /// rebuilds one configuration per input in the order the inputs were given.
        /// </summary>
        public Task<IReadOnlyList<BinaryInputConfiguration>> QueueGetInputConfigurationsAsync(IReadOnlyList<IBinaryInput> binaryInputs)
        {
            return this.engine.EnqueueTask<IReadOnlyList<BinaryInputConfiguration>>(client =>
                                           {
                                               List<BinaryInputConfiguration> configurations = new List<BinaryInputConfiguration>();
                                               List<string> commands = new List<string>();
                                               IBinaryInput[] binaryInputArray = binaryInputs.ToArray();

                                               foreach (IBinaryInput input in binaryInputArray)
                                               {
                                                   commands.Add(SC.Format("inp:bin({0}:{1}:{2}):name?", input.ModuleIndex, input.GroupIndex, input.InputIndex));
                                                   commands.Add(SC.Format("inp:bin({0}:{1}:{2}):def?", input.ModuleIndex, input.GroupIndex, input.InputIndex));
                                                   // Debounce and deglitch are group queries, repeated
                                                   // for each input of the same group so that every
                                                   // input keeps its block of four replies.
                                                   commands.Add(SC.Format("inp:bin({0}:{1}):debounce?", input.ModuleIndex, input.GroupIndex));
                                                   commands.Add(SC.Format("inp:bin({0}:{1}):deglitch?", input.ModuleIndex, input.GroupIndex));
                                               }

                                               string[] results = client.Exec(commands);

                                               for (int i = 0; i < binaryInputArray.Length; i++)
                                               {
                                                   IBinaryInput binaryInput = binaryInputArray[i];
                                                   // Start of this input's block of four replies. For
                                                   // example, the third input (i = 2) reads replies 8
                                                   // to 11.
                                                   int resultsIndex = i * 4;
                                                   var defResult = SC.ParseResult(results[resultsIndex + 1])[0];
                                                   // Only "pf" maps to Dry. Every other def reply is
                                                   // read as Wet, and its first field is parsed as the
                                                   // voltage threshold.
                                                   BinaryInputConfiguration configuration = new BinaryInputConfiguration(binaryInput, defResult == "pf" ? BinaryContactType.Dry : BinaryContactType.Wet);

                                                   if (configuration.BinaryContactType == BinaryContactType.Wet)
                                                   {
                                                       configuration.VoltageThreshold = SC.ParseDouble(defResult);
                                                   }

                                                   configuration.DebounceTime = SC.ParseDouble(SC.ParseResult(results[resultsIndex + 2])[0]);
                                                   configuration.DeglitchTime = SC.ParseDouble(SC.ParseResult(results[resultsIndex + 3])[0]);

                                                   // Surrounding quotes are trimmed. An empty name
                                                   // leaves Name unset.
                                                   string name = SC.ParseResult(results[resultsIndex])[0].Trim('"');

                                                   if (!string.IsNullOrEmpty(name))
                                                   {
                                                       configuration.Name = name;
                                                   }

                                                   configurations.Add(configuration);
                                               }

                                               return configurations.ToArray();
                                           });
        }

        /// <summary>
        /// Sends one state query per module and reads each requested input's bit from that module's
        /// mask.
        /// </summary>
        public Task<IReadOnlyList<IBinaryInputState>> QueueGetInputsStateAsync(IEnumerable<IBinaryInput> binaryInputs)
        {
            return this.engine.EnqueueTask<IReadOnlyList<IBinaryInputState>>(client =>
                                           {
                                               List<IBinaryInputState> inputStates = new List<IBinaryInputState>();

                                               // Modules are grouped in order of first appearance,
                                               // so reply i belongs to modules[i].
                                               IGrouping<int, IBinaryInput>[] modules = binaryInputs.GroupBy(b => b.ModuleIndex).ToArray();
                                               string[] results = client.Exec(modules.Select(g => SC.Format("inp:bin({0}):get?", g.Key)).ToArray());

                                               for (int i = 0; i < results.Length; i++)
                                               {
                                                   uint mask = SC.ParseUInt(SC.ParseResult(results[i])[0]);

                                                   // Each input must be a BinaryInput, as handed out by
                                                   // discovery, because the cast needs its
                                                   // BitmaskIndex.
                                                   foreach (BinaryInput binaryInput in modules[i].Cast<BinaryInput>())
                                                   {
                                                       // Tests the input's bit in the module mask. For
                                                       // example, a mask of 5 (binary 101) reports bitmask
                                                       // indexes 0 and 2 as closed.
                                                       bool isClosed = SC.IsBitSet(mask, binaryInput.BitmaskIndex);
                                                       inputStates.Add(new BinaryInputState(binaryInput, isClosed));
                                                   }
                                               }

                                               return inputStates;
                                           });
        }
    }
}
