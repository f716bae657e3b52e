using Velteto.CmcSwift.Domain.TestResults;
using Velteto.CmcSwift.Presentation.Properties;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter is used to create the correct event name for an event.
/// e.g. "Name: Overload on". The event name and the event type are required.
/// </summary>
public class OverloadEventNameMultiConverter : IMultiValueConverter
{
    public static OverloadEventNameMultiConverter Instance { get; } = new();

    public object? Convert(object[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Expects the event type first and the name second; fewer than two values throws.
        object eventItemTypeValue = values[0];
        if(eventItemTypeValue is not EventItemType eventItemType)
        {
            return null;
        }

        if(values[1] is not string name)
        {
            return null;
        }
        // Every type other than OverloadActive gets the "off" text.
        string status = eventItemType == EventItemType.OverloadActive ? Resources.Overload : Resources.OverloadOff;
        // Name and status are joined with one space, e.g. "Name: Overload on" style output.
        return string.Format(CultureInfo.CurrentCulture, "{0} {1}", name, status);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
