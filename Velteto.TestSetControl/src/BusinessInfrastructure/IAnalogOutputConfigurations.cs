/*
 * Groups the available amplifier configurations into three read-only lists by kind: intelligent,
 * custom and Llx.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IAnalogOutputConfigurations
    {
        IReadOnlyList<IIntelligentAmplifierConfiguration> Configurations { get; }

        IReadOnlyList<ICustomAmplifierConfiguration> CustomConfigurations { get; }

        IReadOnlyList<ILlxAmplifierConfiguration> LlxConfigurations { get; }
    }
}
