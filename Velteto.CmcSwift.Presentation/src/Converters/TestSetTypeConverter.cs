/*
 * Turns a TestSetType into its display text through DisplayHelper.ToDisplay, as
 * BinaryContactTypeConverter does for contact types. Other values give null, and converting back
 * throws NotSupportedException.
 */
using Velteto.CmcSwift.Domain.Core;

namespace Velteto.CmcSwift.Presentation.Converters;

public class TestSetTypeConverter : IValueConverter
{
    public static TestSetTypeConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is TestSetType type)
        {
            return Applications.Services.DisplayHelper.ToDisplay(type);
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
