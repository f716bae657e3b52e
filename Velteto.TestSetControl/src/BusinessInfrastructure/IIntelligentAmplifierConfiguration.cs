/*
 * Amplifier configuration with a status, a zero configuration set per channel number, and a check
 * whether configurations combine.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IIntelligentAmplifierConfiguration : IAmplifierConfiguration
    {
        AmplifierConfigStatus Status { get; }

        void SetZeroConfig(IIntelligentAmplifierConfiguration zeroConfig, uint channelNumber);
        bool CanCombine(IReadOnlyList<IIntelligentAmplifierConfiguration> amplifierConfigurations);
    }
}
