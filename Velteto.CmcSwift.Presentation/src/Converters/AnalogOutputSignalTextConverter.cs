/*
 * Maps a bool flag and a string parameter to a resource text for an analog output signal: the
 * parameter picks one of three text pairs, and the flag picks the VT-named or CT-named text of
 * that pair.
 */
using Velteto.CmcSwift.Presentation.Properties;
using System.Globalization;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter takes a type of an analog output signal and provides a correct corresponding string.
/// </summary>
internal class AnalogOutputSignalTextConverter : IValueConverter
{
    public static AnalogOutputSignalTextConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Anything other than a boxed true counts as the CT case, including null and non-bool
        // values.
        bool isVoltageTransformer = value is bool isVoltage && isVoltage;
        // An unknown key or a non-string parameter gives null; for example, parameter "NTrafoType"
        // with value true gives Resources.NVT.
        return parameter is string param
            ? param switch
              {
                  "TrafoType" => isVoltageTransformer ? Resources.VT : Resources.CT,
                  "NTrafoType" => isVoltageTransformer ? Resources.NVT : Resources.NCT,
                  "SignalAuto" => isVoltageTransformer ? Resources.VNauto : Resources.INauto,
                  _ => null,
              }
            : null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
