/*
 * Groups three read-only lists of amplifier configurations (intelligent, LLX and custom) and
 * exposes each list as passed in, through a getter-only property.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    using System.Collections.Generic;

    internal class AnalogOutputConfigurations : IAnalogOutputConfigurations
    {
        /// <summary>
        /// The arguments come in the order intelligent, LLX, custom, which differs from the
        /// property order below. No argument is checked, so a null list stays null.
        /// </summary>
        public AnalogOutputConfigurations(IReadOnlyList<IIntelligentAmplifierConfiguration> configurations,
            IReadOnlyList<ILlxAmplifierConfiguration> llxConfigurations,
            IReadOnlyList<ICustomAmplifierConfiguration> customConfigurations)
        {
            Configurations = configurations;
            LlxConfigurations = llxConfigurations;
            CustomConfigurations = customConfigurations;
        }

        public IReadOnlyList<IIntelligentAmplifierConfiguration> Configurations { get; }

        public IReadOnlyList<ICustomAmplifierConfiguration> CustomConfigurations { get; }

        public IReadOnlyList<ILlxAmplifierConfiguration> LlxConfigurations { get; }
    }
}
