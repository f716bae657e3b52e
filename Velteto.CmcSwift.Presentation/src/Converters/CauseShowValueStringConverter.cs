using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// Checks if the given EventItem type is an event and returns false if it is an event, true otherwise.
/// </summary>
public class CauseShowValueStringConverter : IValueConverter
{
    public static CauseShowValueStringConverter Instance { get; } = new CauseShowValueStringConverter();

    /// <summary>
    /// Returns false only for binary open and closed events, which hide the value string; null,
    /// non-events and all other event types return true, so the value is shown by default.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is EventItem eventItem)
        {
            EventItemType type = eventItem.EventItemType;
            if(type == EventItemType.BinaryOutputOpen || type == EventItemType.BinaryOutputClose)
            {
                return false;
            }
        }
        return true;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
