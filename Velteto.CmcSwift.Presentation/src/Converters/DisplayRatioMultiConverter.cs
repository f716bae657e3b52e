using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// The DisplayRatio depending of the current mode that it is in.
/// </summary>
public class DisplayRatioMultiConverter : IMultiValueConverter
{
    public static DisplayRatioMultiConverter Instance { get; } = new DisplayRatioMultiConverter();

    public object? Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Exactly four bound values are expected in the order mode, primary, secondary, unit; any
        // other count or a null mode yields null.
        if(values.Length != 4 || values[0] == null) //We have 4 values, if the first is null something is wrong...
        {
            return null;
        }

        // The casts throw if a binding supplies a value of another type in these positions.
        AnalogOutputRatioSettingMode mode = (AnalogOutputRatioSettingMode)values[0];
        string primaryValue = (string)values[1];
        string secondaryValue = (string)values[2];
        string UnitString = (string)values[3];
        if(mode == AnalogOutputRatioSettingMode.RatioAtSecNominal)
        {
            // Ratio-at-secondary-nominal mode shows the unit and the secondary value, e.g. prefix "Z " with unit
            // "Ω" and secondary "10 A" gives "Z Ω@ 10 A"; a null parameter adds no prefix.
            return (parameter as string) + UnitString + "@ " + secondaryValue;
        }
        else
        {
            // Other modes show a ratio, e.g. "400 : 1".
            return (parameter as string) + primaryValue + " : " + secondaryValue;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
