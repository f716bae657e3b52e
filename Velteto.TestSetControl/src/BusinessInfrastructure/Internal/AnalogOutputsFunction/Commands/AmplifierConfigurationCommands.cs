/*
 * Builds text commands for the test set's amplifiers and runs them through the engine's task
 * queue. Each public method enqueues a private worker that receives an IEngineClient and sends one
 * batch through Exec. Replies are read from the returned list by position, with the last reply
 * answering the last command. Reading configurations parses the JSON reply into intelligent and
 * LLX configuration lists. Routing clears existing routes and definitions, numbers voltage and
 * current triples in the order the configurations are given, and returns the amplifier numbers
 * reported by a final query.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Velteto.TestSetControl.Foundation.SC;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    internal partial class AmplifierConfigurationCommands {
        /// <summary>
        /// Used by every method. It supplies the board version and test set type that choose the
        /// command forms, and it queues each worker that talks to the device through a client.
        /// </summary>
        private readonly IEngine engine;

        public AmplifierConfigurationCommands(IEngine engine) {
            this.engine = engine;
        }

        public Task<(IReadOnlyList<IntelligentAmplifierConfiguration> IntelligentAmplifierConfigurations, IReadOnlyList<LlxAmplifierConfiguration> LlxAmplifierConfigurations)> GetConfigurationListAsync() {
            // NET2 boards and later support the JSON query; older ones take the legacy path.
            return engine.NetBoardVersion >= NetBoardVersion.NET2
                ? engine.EnqueueTask(GetConfigurationList)
                : engine.EnqueueTask(GetConfigurationListLegacy);
        }

        /// <summary>
        /// Worker for NET2 and later boards. The optional scan goes before the configuration query,
        /// so the query stays the last command and its reply is the one parsed. Trailing semicolons
        /// are trimmed from that reply before it is read as JSON.
        /// </summary>
        private (IReadOnlyList<IntelligentAmplifierConfiguration> IntelligentAmplifierConfigurations, IReadOnlyList<LlxAmplifierConfiguration> LlxAmplifierConfigurations) GetConfigurationList(IEngineClient client) {
            var cmds = new List<string>();

            // The scan command is sent only on NET3 boards or a Cmc430 device.
            if (engine.NetBoardVersion >= NetBoardVersion.NET3 || engine.TestSetId.TestSetType == TestSetType.Cmc430) {
                cmds.Add("amp:scan?");
            }

            cmds.Add("amp:cfg?(all, 0x0100)");
            return ParseAmplifierConfigurations(client.Exec(cmds).Last().TrimEnd(';'));
        }

        /// <summary>
        /// Expects a JSON object whose amp_configs array holds one entry per configuration. uid,
        /// phase_count, max_out and status are read from every entry, and status is converted by
        /// JsonSerialization.ToEnum. An entry with amp_no_internal becomes an
        /// IntelligentAmplifierConfiguration. Any other entry becomes an LlxAmplifierConfiguration
        /// built from its first amp_info element.
        /// </summary>
        internal static (IReadOnlyList<IntelligentAmplifierConfiguration> IntelligentAmplifierConfigurations, IReadOnlyList<LlxAmplifierConfiguration> LlxAmplifierConfigurations) ParseAmplifierConfigurations(string json) {
            var cm = JsonSerialization.FromJson<Newtonsoft.Json.Linq.JObject>(json);
            var ampConfigs = new List<IntelligentAmplifierConfiguration>();
            var llxAmpConfigs = new List<LlxAmplifierConfiguration>();

            foreach (var ampCfg in cm["amp_configs"]) {
                _ = ampCfg["power"];
                var uid = (string)ampCfg["uid"]!;
                var phaseCount = (int)ampCfg["phase_count"]!;
                var maxOutVal = (double)ampCfg["max_out"]!;
                var status = GetStatus((string)ampCfg["status"]!);

                if (ampCfg["amp_no_internal"] != null) {
                    // The wiring id comes from wiring_id when the entry has one. Otherwise it
                    // comes from the uid plus the amp_info names in order, and the mapper throws
                    // NotSupportedException for a pair it does not know.
                    var ampCfgId = GetWiringId(ampCfg, uid, ((Newtonsoft.Json.Linq.JArray)ampCfg["amp_info"]!).Select(x => (string)x["name"]!).ToArray());

                    var configuration = new IntelligentAmplifierConfiguration(uid, phaseCount, maxOutVal, ampCfgId, status);

                    foreach (var amp in (Newtonsoft.Json.Linq.JArray)ampCfg["amp_no_internal"]!) {
                        // Every amplifier in one configuration is marked internal and gets the
                        // same signal type: Voltage when the entry's caps list contains "v",
                        // otherwise Current.
                        var amplifier = new AmplifierInfo((int)amp) {
                            IsInternal = true,
                            SignalType = ((Newtonsoft.Json.Linq.JArray)ampCfg["caps"]!).Any(x => (string)x == "v") ? SignalType.Voltage : SignalType.Current
                        };

                        amplifier.Freeze();

                        configuration.AddAmplifier(amplifier);
                    }

                    ampConfigs.Add(configuration);
                    // Skips the LLX branch below, so one entry never yields both kinds of
                    // configuration.
                    continue;
                }

                var a = ampCfg["amp_info"]![0]!;
                var configurationId = uid;
                var serialNumber = (string)a["serial"]!;
                var deviceName = (string)a["name"]!;
                var port = (int)a["port"]!;
                // tuples holds a zero-based index that becomes a one-based triplet number, so a
                // first tuple of 0 gives triplet 1. Only the first amp_info element and its first
                // tuple are read.
                var tripletNumber = (int)a["tuples"]![0]! + 1;

                var mode = (string)ampCfg["mode"]!;
                var signalType = GetLlxOutputSignalType(mode);

                var ampCfg1 = new LlxAmplifierConfiguration(port, configurationId, serialNumber, deviceName, tripletNumber, signalType, phaseCount, maxOutVal, status);
                llxAmpConfigs.Add(ampCfg1);
            }

            return (ampConfigs, llxAmpConfigs);

            AmplifierConfigStatus GetStatus(string value) {
                return JsonSerialization.ToEnum<AmplifierConfigStatus>(value);
            }

            int GetWiringId(Newtonsoft.Json.Linq.JToken cfg, string uid, IReadOnlyList<string> ampNames) {
                return cfg.Value<int?>("wiring_id") ?? WiringImageIndexMapper.GetWiringImageIndex(uid, ampNames);
            }
        }

        /// <summary>
        /// Maps the LLX mode string. Any value other than zero, diff or diffzero, null included,
        /// yields Standard.
        /// </summary>
        private static LlxOutputSignalType GetLlxOutputSignalType(string value) {
            switch (value) {
                case "zero": return LlxOutputSignalType.Zero;
                case "diff": return LlxOutputSignalType.Differential;
                case "diffzero": return LlxOutputSignalType.DifferentialZero;
                default: return LlxOutputSignalType.Standard;
            }
        }

        /// <summary>
        /// For each amplifier, adds a command that defines it as internal and a query of its
        /// definition. Replies are read one per amplifier in list order: "int" sets IsInternal, and
        /// "v" means Voltage while anything else means Current. Each amplifier is frozen once both
        /// properties are set.
        /// </summary>
        private static void GetAllAmplifierInfos(IEngineClient client, IList<AmplifierInfo> amplifierInfos) {
            var cmds = new List<string>();

            foreach (var a in amplifierInfos) {
                cmds.Add(Cmd($"amp:def({a.Number}, int)"));
                cmds.Add(Cmd($"amp:def?({a.Number})"));
            }

            // to release amplifiers
            cmds.Add("amp:def(clr)");

            var results = client.Exec(cmds);
            var i = 0;

            foreach (var a in amplifierInfos) {
                var result = ParseResult(results[i++]);
                a.IsInternal = result[0] == "int";
                a.SignalType = result[1] == "v" ? SignalType.Voltage : SignalType.Current;
                a.Freeze();
            }
        }

        /// <summary>
        /// Sends the same two clears that routing starts with: routes first, then amplifier
        /// definitions.
        /// </summary>
        public Task QueueClearConfigurationAsync() {
            return engine.EnqueueTask(ClearConfiguration);
        }

        private static void ClearConfiguration(IEngineClient client) {
            client.Exec("amp:route(clr)", "amp:def(clr)");
        }

        public Task<IReadOnlyList<int>> RouteAmplifiersAsync(double minimumOverloadDetectionTime, double? nominalFrequency, bool useCalibrationNominalFrequency,
            IReadOnlyList<IntelligentAmplifierConfiguration> configurations, IReadOnlyList<LlxAmplifierConfiguration> llxConfigurations, IReadOnlyList<CustomAmplifierConfiguration> customConfigurations, int voltageTripleNo, int currentTripleNo) {
            return engine.EnqueueTask(client => RouteAmplifiers(client, minimumOverloadDetectionTime, nominalFrequency, useCalibrationNominalFrequency, configurations, llxConfigurations, customConfigurations, voltageTripleNo, currentTripleNo));
        }

        private IReadOnlyList<int> RouteAmplifiers(IEngineClient client, double minimumOverloadDetectionTime, double? nominalFrequency, bool useCalibrationNominalFrequency,
            IReadOnlyList<IntelligentAmplifierConfiguration> configurations, IReadOnlyList<LlxAmplifierConfiguration> llxConfigurations, IReadOnlyList<CustomAmplifierConfiguration> customConfigurations, int voltageTripleNo, int currentTripleNo) {

            // NET2 boards and later expect the configuration id quoted.
            string GetConfigIdArg(string configId) => engine.NetBoardVersion >= NetBoardVersion.NET2 ? '"' + configId + '"' : configId;

            // Starting from cleared routes and definitions means that afterwards only the
            // configurations passed in are routed.
            var cmds = new List<string> { "amp:route(clr)", "amp:def(clr)" };

            // The calibration nominal frequency takes precedence over an explicit value. With
            // neither, no nomfreq command is sent.
            if (useCalibrationNominalFrequency) {
                cmds.Add("out:nomfreq(cal)");
            } else if (nominalFrequency != null) {
                cmds.Add(Cmd($"out:nomfreq({nominalFrequency})"));
            }

            foreach (var cfg in configurations) {
                // voltageTripleNo and currentTripleNo hold the next free triple for each signal
                // type and advance with each route, across intelligent, LLX and custom
                // configurations in that order. Starting at 1, two voltage intelligent
                // configurations get triples 1 and 2, and a following voltage LLX configuration
                // gets 3. The signal type comes from the first amplifier.
                var tripleNo = cfg.Amplifiers[0].SignalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++;
                var routeCmd = Cmd($"amp:route({cfg.Amplifiers[0].SignalType.ToCmd()}({tripleNo}), {GetConfigIdArg(cfg.ConfigId)}");

                if (cfg.ZeroConfig != null) {
                    routeCmd += Cmd($", zero, {GetConfigIdArg(cfg.ZeroConfig.ConfigId)}, {cfg.ZeroChannelNumber}");
                }

                cmds.Add(routeCmd + ")");
            }

            foreach (var cfg in llxConfigurations) {
                // Amplification and the per-phase correction factors are divided by the largest
                // factor, so the largest value sent is 1. Factors 1.02, 1.00 and 0.98 go out as 1,
                // about 0.980 and about 0.961, and an amplification of 10 goes out as about 9.80.
                var correctionFactorMax = Math.Max(Math.Max(cfg.CorrectionFactorPhase1, cfg.CorrectionFactorPhase2), cfg.CorrectionFactorPhase3);

                // A non-linear mode routes as rog and adds DynamicRangeFactor as the last
                // argument. Linear mode routes as lin without it.
                cmds.Add(cfg.CustomAmplifierConfigurationMode != CustomAmplifierConfigurationMode.Linear
                    ? Format("amp:route({0}({1}), {2}, rog, {3}, {4}, 0, 1000, {5}, {6}, {7}, {8}, {9}, {10}, {11})", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++, GetConfigIdArg(cfg.ConfigId), cfg.Amplification / correctionFactorMax, cfg.MaximumOutputValue, cfg.PropagationDelayPhase1, cfg.PropagationDelayPhase2, cfg.PropagationDelayPhase3, cfg.CorrectionFactorPhase1 / correctionFactorMax, cfg.CorrectionFactorPhase2 / correctionFactorMax, cfg.CorrectionFactorPhase3 / correctionFactorMax, cfg.DynamicRangeFactor)
                    : Format("amp:route({0}({1}), {2}, lin, {3}, {4}, 0, 1000, {5}, {6}, {7}, {8}, {9}, {10})", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++, GetConfigIdArg(cfg.ConfigId), cfg.Amplification / correctionFactorMax, cfg.MaximumOutputValue, cfg.PropagationDelayPhase1, cfg.PropagationDelayPhase2, cfg.PropagationDelayPhase3, cfg.CorrectionFactorPhase1 / correctionFactorMax, cfg.CorrectionFactorPhase2 / correctionFactorMax, cfg.CorrectionFactorPhase3 / correctionFactorMax));
                // The route command has already advanced the triple counter, so minus one
                // addresses the same triple for the range and for the optional zero setting.
                cmds.Add(Format("amp:range({0}({1}),{2})", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo - 1 : currentTripleNo - 1, cfg.MaximumOutputValue));

                if (cfg.LlxOutputSignalType == LlxOutputSignalType.DifferentialZero || cfg.LlxOutputSignalType == LlxOutputSignalType.Zero) {
                    // The zero channel value is Amplification / AmplificationN *
                    // CorrectionFactorPhaseN. For example, 10 / 5 * 1.0 gives 2. It is sent only
                    // for the Zero and DifferentialZero output types.
                    cmds.Add(Format("out:{0}({1}):zero({2},{3})", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo - 1 : currentTripleNo - 1, cfg.Amplification / cfg.AmplificationN * cfg.CorrectionFactorPhaseN, cfg.PropagationDelayPhaseN));
                }
            }

            foreach (var cfg in customConfigurations) {
                var correctionFactorMax = Math.Max(Math.Max(cfg.CorrectionFactorPhase1, cfg.CorrectionFactorPhase2), cfg.CorrectionFactorPhase3);

                // Custom amplifiers are defined as simulated under their own AmplifierNumber
                // before being routed. They use the same normalisation and the same lin or rog
                // choice as LLX routes.
                cmds.Add(cfg.CustomAmplifierConfigurationMode == CustomAmplifierConfigurationMode.Linear
                    ? Format("amp:def({0}, sim, {1}, lin, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})", cfg.AmplifierNumber, cfg.SignalType.ToCmd(), cfg.Amplification / correctionFactorMax, cfg.MaximumOutputValue, cfg.PropagationDelayPhase1, cfg.PropagationDelayPhase2, cfg.PropagationDelayPhase3, cfg.CorrectionFactorPhase1 / correctionFactorMax, cfg.CorrectionFactorPhase2 / correctionFactorMax, cfg.CorrectionFactorPhase3 / correctionFactorMax)
                    : Format("amp:def({0}, sim, {1}, rog, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10})", cfg.AmplifierNumber, cfg.SignalType.ToCmd(), cfg.Amplification / correctionFactorMax, cfg.MaximumOutputValue, cfg.PropagationDelayPhase1, cfg.PropagationDelayPhase2, cfg.PropagationDelayPhase3, cfg.CorrectionFactorPhase1 / correctionFactorMax, cfg.CorrectionFactorPhase2 / correctionFactorMax, cfg.CorrectionFactorPhase3 / correctionFactorMax, cfg.DynamicRangeFactor));
                // When IsZeroSignalGenerated is set, the route adds zero,3. Either way it uses the
                // next triple of the configuration's signal type.
                cmds.Add(cfg.IsZeroSignalGenerated ? Format("amp:route({0}({1}),{2},zero,3)", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++, cfg.AmplifierNumber) : Format("amp:route({0}({1}), {2})", cfg.SignalType.ToCmd(), cfg.SignalType == SignalType.Voltage ? voltageTripleNo++ : currentTripleNo++, cfg.AmplifierNumber));
            }

            // The overload detection time and the closing amp:def? query come after all routes, so
            // the query's reply is the last in the result list.
            cmds.Add(Cmd($"amp:ovl({minimumOverloadDetectionTime})"));
            cmds.Add("amp:def?");

            var result = client.Exec(cmds);

            // The amplifier numbers in use are the reply to the amp:def? query added last.
            return ParseResult(result.Last()).Select(ParseInt).ToArray();
        }
    }
}
