/*
 * Formats a TimeSpan as total milliseconds with one decimal place, optionally prefixed by the
 * converter parameter.
 */
namespace Velteto.CmcSwift.Presentation.Converters;

public class RelativeEventTimeConverter : IValueConverter
{
    public static RelativeEventTimeConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        string prefix = parameter != null ? parameter.ToString() : "";
        if(value is TimeSpan ts)
        {
            // Item 1 is the prefix and item 0 is the milliseconds with group separators, formatted
            // with CurrentCulture rather than the culture argument. For example, 1234.56 ms with
            // parameter "+" gives "+1,234.6 ms" under an English culture. Non-TimeSpan values give
            // null.
            return string.Format(CultureInfo.CurrentCulture, "{1}{0:#,0.0} ms", ts.TotalMilliseconds, prefix);
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
