/*
 * Maps a sampled values configuration onto the device's virtual amplifiers and uploads it as a
 * JSON generation configuration, but skips the upload when the device already holds an equal one.
 * SampledValuesCommands reads the current configuration back from the device. It then has
 * SampledValuesSerializer build the new JSON and compares the two. While serializing, the
 * serializer calls back into a per-call function that gives each (signal type, generator) pair a
 * triple number. In ConfigureAsync that callback also reserves a free virtual amplifier for each
 * pair, so amplifiers are allocated as a side effect of serializing, before any amp commands are
 * sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using static Velteto.TestSetControl.Foundation.SC;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class SampledValuesCommands
    {
        /// <summary>
        /// Every device exchange in this class goes through EnqueueTask on this engine.
        /// </summary>
        private readonly IEngine engine;

        public SampledValuesCommands(IEngine engine)
            => this.engine = engine;

        /// <summary>
        /// Returns true when the JSON read from the device equals what Serialize would produce for
        /// configuration. Triple numbers start at 1 for voltage and for current separately and
        /// follow the order in which generators are first met during serialization. ConfigureAsync
        /// numbers the same way, so both methods build identical JSON for the same input. Example:
        /// voltage items from generators 4, 2, 4 get triples 1, 2, 1.
        /// </summary>
        public async Task<bool> IsConfigActiveAsync(SampledValuesConfig configuration)
        {
            var usedVoltageGenerators = new Dictionary<int, int>();
            var usedCurrentGenerators = new Dictionary<int, int>();
            var voltageTripleNo = 1;
            var currentTripleNo = 1;

            int GetUsedTripleNumber(SignalType signalType, int generatorId)
            {
                var usedGenerators = signalType == SignalType.Voltage ? usedVoltageGenerators : usedCurrentGenerators;

                // A generator seen before keeps its first triple number; only a new generator
                // advances the counter of its signal type.
                if (!usedGenerators.TryGetValue(generatorId, out var tripleNo))
                {
                    tripleNo = signalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++;
                    usedGenerators.Add(generatorId, tripleNo);
                }

                return tripleNo;
            }

            var currentConfig = await GetConfigWhenNotActiveAsync(configuration, GetUsedTripleNumber).ConfigureAwait(false);

            // GetConfigWhenNotActiveAsync returns null only when the device configuration matched.
            return currentConfig == null;
        }

        /// <summary>
        /// Reserves virtual amplifiers for the configuration, then defines and routes them, and
        /// uploads the JSON only when it differs from the device's. Numbers in usedAmplifierNumbers
        /// are kept out of the pool. Returns one amplifier configuration per distinct (signal type,
        /// generator) pair met while serializing. A null configuration returns an empty list
        /// without touching the device.
        /// </summary>
        public async Task<IReadOnlyList<VirtualAmplifierConfiguration>> ConfigureAsync(
            SampledValuesConfig configuration,
            IReadOnlyList<int> usedAmplifierNumbers)
        {
            if (configuration == null)
            {
                return Array.Empty<VirtualAmplifierConfiguration>();
            }

            var existingAmplifiers = await engine.EnqueueTask(c => c.Exec("out:cfg?(virt)")).ConfigureAwait(false);

            // Except also drops duplicate numbers, and the queue keeps the device's listing order.
            // Example: the device lists 1, 2, 3, 4 and 1 is in use, so pairs receive 2, then 3,
            // then 4.
            var availableAmpNumbers =
                new Queue<int>(ParseResult(existingAmplifiers).Select(ParseInt)
                    .Except(usedAmplifierNumbers));

            var ampConfigs = new List<VirtualAmplifierConfiguration>();
            var voltageTripleNo = 1;
            var currentTripleNo = 1;

            // Serialize calls this for every engine-mapped data set item. A pair already seen
            // reuses its amplifier; otherwise the pair claims the next free amplifier and the next
            // triple of its signal type. Example with free amplifiers 2, 3, 4: voltage generator 1
            // gets amplifier 2 and triple 1, current generator 1 gets amplifier 3 and triple 1,
            // and voltage generator 7 gets amplifier 4 and triple 2.
            int GetTripleNumber(SignalType signalType, int generatorId)
            {
                var config = ampConfigs.FirstOrDefault(
                    x => x.SignalType == signalType && x.WiringImageIndex == generatorId);

                if (config == null)
                {
                    // Throws during serialization, so no amp commands have been sent yet when the
                    // pool runs out.
                    if (availableAmpNumbers.Count == 0)
                    {
                        throw new InvalidOperationException(
                            "Not enough available virtual amplifiers for this sampled" +
                            " values configuration.");
                    }

                    // Evaluated only when a new amplifier is claimed, so each counter advances
                    // once per distinct pair.
                    int nextTripleNo() => signalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++;

                    config = new VirtualAmplifierConfiguration(
                        signalType, availableAmpNumbers.Dequeue(),
                        generatorId, nextTripleNo());
                    ampConfigs.Add(config);
                }

                return config.TripleNumber;
            }

            // Must complete before the command batch below, because ampConfigs is filled only
            // while this call serializes.
            var newConfig = await GetConfigWhenNotActiveAsync(configuration, GetTripleNumber).ConfigureAwait(false);

            // Amplifiers are defined and routed even when the configuration is unchanged. All
            // amp:def commands come before all amp:route commands, in a single Exec.
            await engine.EnqueueTask(c =>
                                    {
                                        var commands = ampConfigs
                                                      .Select(
                                                           x => Cmd(
                                                               $"amp:def({x.AmplifierNumber}, virt, {x.SignalType.ToCmd()}, {x.MaximumOutputValue}, 0, 3000)"))
                                                      .Concat(
                                                           ampConfigs
                                                              .Select(
                                                                   x => Cmd(
                                                                       $"amp:route({x.SignalType.ToCmd()}({x.TripleNumber}), {x.AmplifierNumber})")));

                                        // The sys:data:down command joins the batch only when the
                                        // JSON differs; its payload follows through Upload after
                                        // Exec.
                                        if (newConfig != null)
                                        {
                                            commands = commands.Concat(
                                                new[] { Format(
                                                    "sys:data:down({0})",
                                                    (int)DataType.SampledValuesGenerationConfiguration) });
                                        }

                                        c.Exec(commands.ToArray());

                                        if (newConfig != null)
                                        {
                                            var buffer = System.Text.Encoding.UTF8.GetBytes(newConfig);

                                            // An OutOfRange upload error is rethrown as
                                            // SampledValuesConfigSetFailed, with the original as
                                            // the inner exception; other errors pass through
                                            // unchanged.
                                            try
                                            {
                                                c.Upload(DataType.SampledValuesGenerationConfiguration, buffer);
                                            }
                                            catch (DeviceEngineException e) when (e.ErrorCode == DeviceErrorCode.OutOfRange)
                                            {
                                                throw new DeviceEngineException(
                                                    "A value was out of range in the Sampled Values config.",
                                                    e, DeviceErrorCode.SampledValuesConfigSetFailed);
                                            }

                                            Log.Default.Trace(
                                                engine.TestSetId,
                                                $"SampledValuesCommands.ConfigureAsync: {newConfig}");
                                        }
                                    })
               .ConfigureAwait(false);

            return ampConfigs;
        }

        /// <summary>
        /// Reads the device's current JSON, serializes configuration with the given triple
        /// numbering, and returns the new JSON when the two differ or null when DeepEquals finds
        /// them equal. The callback runs inside Serialize, after the device read has finished.
        /// </summary>
        private async Task<string> GetConfigWhenNotActiveAsync(
            SampledValuesConfig configuration,
            Func<SignalType, int, int> generatorIdToTripleId)
        {
            string oldConfig = null;

            await engine.EnqueueTask(
                            c =>
                            {
                                // A CommandNotAllowed error is swallowed and leaves oldConfig
                                // null, so the new JSON is then compared against null.
                                try
                                {
                                    // Packs major into the high byte: version 1.4 gives (1 << 8) +
                                    // 4 = 260.
                                    var version = (SampledValuesSerializer.MajorVersion << 8) +
                                                  SampledValuesSerializer.MinorVersion;
                                    c.Exec(Format(
                                        "sys:data:up({0}, {1})",
                                        (int)DataType.SampledValuesGenerationConfiguration,
                                        version));

                                    oldConfig = System.Text.Encoding.UTF8.GetString(
                                        c.Download(DataType.SampledValuesGenerationConfiguration));
                                }
                                catch (DeviceEngineException e) when (e.ErrorCode ==
                                                                      DeviceErrorCode.CommandNotAllowed)
                                {
                                }
                            })
                       .ConfigureAwait(false);

            var newConfig = SampledValuesSerializer.Serialize(configuration, generatorIdToTripleId);

            return !JsonSerialization.DeepEquals(oldConfig, newConfig) ? newConfig : null;
        }
    }

    internal static class SampledValuesSerializer
    {
        /// <summary>
        /// Written into the JSON as "1.4" and, in packed form, into the sys:data:up request.
        /// </summary>
        public static byte MajorVersion => 1;

        public static byte MinorVersion => 4;

        /// <summary>
        /// Builds the root object with version and strictMapping, then one node per stream with its
        /// data set, in stream and item order. Throws InvalidOperationException for a stream that
        /// lacks svId or MAC address.
        /// </summary>
        public static string Serialize(
            SampledValuesConfig config,
            Func<SignalType, int, int> generatorIdToTripleId)
        {
            var root = new JObject()
                      .AddProperty("version", MajorVersion + "." + MinorVersion)
                      .AddProperty("strictMapping", false);

            var streams = new JArray();

            foreach (var stream in config.Streams)
            {
                if (stream.SampledValueId == null)
                {
                    throw new InvalidOperationException("SampledValueId is not set");
                }

                if (stream.ServiceAddress.MacAddress == null)
                {
                    throw new InvalidOperationException(
                        $"MacAddress is not set for {stream.SampledValueId}");
                }

                // networkPort is zero-based, so EthernetAdapter 1 becomes port 0; quality at
                // stream level is always written as 0.
                var streamNode = new JObject()
                                .AddProperty("svId", (JToken)stream.SampledValueId)
                                .AddProperty(
                                     "networkPort",
                                     (JToken)(stream.EthernetAdapter - 1))
                                .AddProperty(
                                     "appId",
                                     (JToken)stream.ServiceAddress.ApplicationId)
                                .AddProperty(
                                     "dstMacAddress",
                                     (JToken)stream.ServiceAddress.MacAddress.ToString())
                                .AddProperty("quality", (JToken)0)
                                .AddProperty(
                                     "vlanTag",
                                     new JObject()
                                        .AddProperty(
                                             "id",
                                             (JToken)stream.ServiceAddress.VirtualLanId)
                                        .AddProperty(
                                             "priority",
                                             (JToken)stream.ServiceAddress
                                                              .VirtualLanPriority))
                                .AddProperty(
                                     "samplingRate",
                                     (JToken)stream.SamplingRate)
                                .AddProperty("noASDU", (JToken)stream.AsduCount)
                                .AddProperty(
                                     "simulated",
                                     (JToken)stream.UseSimulationFlag);

                // Optional fields are written only when set, so an unset value is absent rather
                // than null; smpSyncForce is always false and appears only together with smpSync.
                if (stream.SyncStatusSetting.HasValue)
                {
                    streamNode.AddProperty("smpSync", (JToken)stream.SyncStatusSetting);
                    streamNode.AddProperty("smpSyncForce", (JToken)false);
                }

                if (stream.SampleRate.HasValue)
                {
                    streamNode.AddProperty("smpRate", (JToken)stream.SampleRate);
                }

                if (stream.SampleMode.HasValue)
                {
                    streamNode.AddProperty("smpMod", (JToken)(int)stream.SampleMode.Value);
                }

                if (stream.GrandMasterIdentity.IsUsed)
                {
                    streamNode.AddProperty(
                        "gmIdentity",
                        (JToken)stream.GrandMasterIdentity.ToValue());
                }

                streamNode.AddProperty("confRev", (JToken)stream.ConfigurationRevision);

                var dataSet = new JArray();

                foreach (var item in stream.DataSetItems)
                {
                    var dataSetItem = new JObject()
                                     .AddProperty(
                                          "type",
                                          new JValue(item.Type))
                                     .AddProperty(
                                          "primSecRatio",
                                          (JToken)item.PrimarySecondaryRatio)
                                     .AddProperty(
                                          "source",
                                          (JToken)GetSource(
                                              item,
                                              stream,
                                              generatorIdToTripleId))
                                     .AddProperty("quality",
                                                  (JToken)(int)item.Quality);

                    // Only sum items carry a factor.
                    if (item.SourceType == SampledValuesSourceType.SumOfSignals)
                    {
                        dataSetItem.AddProperty("factor", (JToken)item.Factor);
                    }

                    dataSet.AddObject(dataSetItem);
                }

                streamNode.AddProperty("dataSet", dataSet);
                streams.Add(streamNode);
            }

            root.AddProperty("streams", streams);

            return root.ToJson();
        }

        /// <summary>
        /// Builds the source string for an item: "0" for a zero source, "sum(...)" listing the
        /// indices of its inputs, or an eng(...) reference to a generator triple and channel. Any
        /// other source type throws.
        /// </summary>
        private static string GetSource(
            SampledValuesDataSetItem item,
            SampledValuesStream stream,
            Func<SignalType, int, int> generatorIdToTripleId)
        {
            switch (item.SourceType)
            {
                case SampledValuesSourceType.Zero:
                    return "0";
                case SampledValuesSourceType.SumOfSignals:
                    // A sum item takes as inputs the items at most three positions before it that
                    // have its type and an engine mapping, listed by index. Example: an item at
                    // index 3, with items 0 to 2 mapped and of the same type, gives "sum(0, 1,
                    // 2)". With no such items the result is "sum()".
                    var neutralIndex = stream.DataSetItems.IndexOf(item);

                    var inputItems = stream.DataSetItems
                                           .Where(
                                                x => stream.DataSetItems.IndexOf(x) >
                                                     neutralIndex - 4 &&
                                                     stream.DataSetItems
                                                           .IndexOf(x) <
                                                     neutralIndex)
                                           .Where(
                                                x => x.Type == item.Type &&
                                                     x.SourceType ==
                                                     SampledValuesSourceType
                                                        .EngineGeneratorMapping)
                                           .Select(
                                                x => stream.DataSetItems
                                                           .IndexOf(x));

                    return "sum(" + string.Join(", ", inputItems) + ")";
                // The triple number comes from the caller's callback, which in ConfigureAsync also
                // claims an amplifier.
                case SampledValuesSourceType.EngineGeneratorMapping:
                    return Cmd(
                        $"eng({GetSignalType(item).ToCmd()}({generatorIdToTripleId(GetSignalType(item), item.SourceVirtualGenerator)}:{item.SourceVirtualChannel}))");

                default: throw new InvalidOperationException(item.SourceType + " is not supported.");
            }
        }

        /// <summary>
        /// Only ScaledInt32_10mV items count as voltage; every other type is treated as current.
        /// </summary>
        private static SignalType GetSignalType(SampledValuesDataSetItem item)
            => item.Type == SampledValuesDataSetType.ScaledInt32_10mV
                   ? SignalType.Voltage
                   : SignalType.Current;
    }
}
