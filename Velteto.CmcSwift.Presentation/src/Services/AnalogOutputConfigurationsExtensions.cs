using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Looks up the amplifier configuration that a wiring image index of the app stands for.
/// </summary>
internal static class AnalogOutputConfigurationsExtensions
{
    public static IIntelligentAmplifierConfiguration? GetVoltageAmplifierConfig(this IAnalogOutputConfigurations configurations, int wiringImageIndex)
    {
        return configurations.Configurations.FirstOrDefault(x => x.SignalType == SignalType.Voltage && x.WiringImageIndex == wiringImageIndex);
    }

    public static IIntelligentAmplifierConfiguration? GetCurrentAmplifierConfig(this IAnalogOutputConfigurations configurations, int wiringImageIndex)
    {
        return configurations.Configurations.FirstOrDefault(x => x.SignalType == SignalType.Current && x.WiringImageIndex == wiringImageIndex);
    }
}
