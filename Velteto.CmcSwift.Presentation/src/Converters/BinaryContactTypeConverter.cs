/*
 * Turns a BinaryContactType into its display text through DisplayHelper.ToDisplay. Any other
 * input, including null, gives null, and converting back throws NotSupportedException.
 */
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Presentation.Converters;

public class BinaryContactTypeConverter : IValueConverter
{
    public static BinaryContactTypeConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is BinaryContactType type)
        {
            return Applications.Services.DisplayHelper.ToDisplay(type);
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
