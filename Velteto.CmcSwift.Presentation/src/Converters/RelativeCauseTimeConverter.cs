namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// Converts a time span to a string with four digits in the milli seconds.
/// </summary>
public class RelativeCauseTimeConverter : IValueConverter
{
    public static RelativeCauseTimeConverter Instance { get; } = new();

    /// <summary>
    /// The hours field appears only when the span reaches an hour, e.g. 1 min 2.5 s shows
    /// "01:02.5000", while 1 h 1 min shows "01:01:00.0000"; days are not shown.
    /// </summary>
    public static string Format(TimeSpan time)
    {
        string format = time.Hours > 0 ? @"{0:hh\:mm\:ss\.ffff}" : @"{0:mm\:ss\.ffff}";
        return string.Format(CultureInfo.CurrentCulture, format, time);
    }

    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is TimeSpan ts)
        {
            return Format(ts);
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
