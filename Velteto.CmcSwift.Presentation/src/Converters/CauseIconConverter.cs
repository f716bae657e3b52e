/*
 * Picks the icon-font glyph string shown for the cause of an EventItem, covering the same two
 * binary-output types as CauseIconAutomationConverter.
 */
using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

public class CauseIconConverter : IValueConverter
{
    public static CauseIconConverter Instance { get; } = new();

    /// <summary>
    /// Open and close return the same glyph, so the icon alone does not tell them apart. Other
    /// types and non-EventItem values give null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryOutputOpen => "\ue901",
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryOutputClose => "\ue901",
            _ => null
        };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
