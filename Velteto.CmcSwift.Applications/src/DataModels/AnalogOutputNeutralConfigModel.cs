/*
 * Holds one neutral output choice: its config, one-based channel number and display text.
 */
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Applications.DataModels
{
    public record AnalogOutputNeutralConfigModel(AnalogOutputConfig Config, uint ChannelNumber, string DisplayName);
}
