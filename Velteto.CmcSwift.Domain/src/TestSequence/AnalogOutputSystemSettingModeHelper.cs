/*
 * Maps each setting mode to its resource text, falling back to the enum name for any mode without
 * an entry.
 */
using Velteto.CmcSwift.Domain.Properties;

namespace Velteto.CmcSwift.Domain.TestSequence;

public static class AnalogOutputSystemSettingModeHelper
{
    public static string ToDisplay(this AnalogOutputSystemSettingMode mode) => mode switch
    {
        AnalogOutputSystemSettingMode.Direct => Resources.Direct,
        AnalogOutputSystemSettingMode.Balanced => Resources.Balanced,
        AnalogOutputSystemSettingMode.Fault => Resources.Fault,
        _ => mode.ToString()
    };
}
