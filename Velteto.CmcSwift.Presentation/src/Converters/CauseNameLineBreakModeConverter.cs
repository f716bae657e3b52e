using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter converts the EventItemType of an EventItem into the corresponding enum of LineBreakMode of a label.
/// </summary>
public class CauseNameLineBreakModeConverter : IValueConverter
{
    public static CauseNameLineBreakModeConverter Instance { get; } = new ();

    /// <summary>
    /// Event types that display an extra value truncate in the middle so both the start of the name
    /// and the value stay visible; all other event types cut at the tail, and non-events give null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            not EventItem => null,
            EventItem i when i.EventItemType == EventItemType.BinaryOutputClose => LineBreakMode.MiddleTruncation,//the event will show a value, therefore we must truncate it...
            EventItem i when i.EventItemType == EventItemType.BinaryOutputOpen => LineBreakMode.MiddleTruncation,//the event will show a value, therefore we must truncate it...
            _ => LineBreakMode.TailTruncation
        };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
