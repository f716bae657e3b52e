using Velteto.TestSetControl.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using static Velteto.TestSetControl.Foundation.SC;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    internal partial class AmplifierConfigurationCommands {
        /// <summary>
        /// NET1 boards have no JSON query: "amp:cfg?" gives the number of configurations and "amp:cfg?(n)" one
        /// configuration as uid, phase count, maximum output and then its amplifier numbers. Whether an amplifier
        /// is internal, and its signal type, are read with amp:def. These boards report no LLX devices.
        /// </summary>
        private (IReadOnlyList<IntelligentAmplifierConfiguration> IntelligentAmplifierConfigurations, IReadOnlyList<LlxAmplifierConfiguration> LlxAmplifierConfigurations) GetConfigurationListLegacy(IEngineClient client) {
            var count = ParseInt(ParseResult(client.Exec(AmplifierStringCommands.GetConfigurationCountCommand))[0]);
            var configs = client.Exec(Enumerable.Range(1, count).Select(i => Format(AmplifierStringCommands.GetConfigurationInfoCommand, i)).ToArray()).Select(ParseResult).ToArray();

            // One AmplifierInfo per amplifier number, shared by every configuration that uses it.
            var amplifiers = configs.SelectMany(c => c.Skip(3)).Select(ParseInt).Distinct().Select(n => new AmplifierInfo(n)).ToList();
            GetAllAmplifierInfos(client, amplifiers);

            var ampConfigs = new List<IntelligentAmplifierConfiguration>();
            foreach (var cfg in configs) {
                var configuration = new IntelligentAmplifierConfiguration(cfg[0], ParseInt(cfg[1]), ParseDouble(cfg[2]), WiringImageIndexMapper.GetWiringImageIndex(cfg[0], Array.Empty<string>()), AmplifierConfigStatus.Ok);

                foreach (var number in cfg.Skip(3).Select(ParseInt)) {
                    configuration.AddAmplifier(amplifiers.Single(a => a.Number == number));
                }

                ampConfigs.Add(configuration);
            }

            return (ampConfigs, Array.Empty<LlxAmplifierConfiguration>());
        }
    }
}
