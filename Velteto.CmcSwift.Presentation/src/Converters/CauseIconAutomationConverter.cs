/*
 * Gives an AutomationId string for the cause icon of an EventItem, keyed on its EventItemType. It
 * covers the same two binary-output types for which CauseIconConverter picks a glyph.
 */
using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter converts the InputtTrigger EventItem type to the id for AutomationProperties.AutomationId
/// </summary>
public class CauseIconAutomationConverter : IValueConverter
{
    public static CauseIconAutomationConverter Instance { get; } = new();

    /// <summary>
    /// Only BinaryOutputOpen and BinaryOutputClose map to an id. Every other EventItemType, a null
    /// value or a non-EventItem value gives null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryOutputOpen => "binaryOpen",
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryOutputClose => "binaryClosed",
            _ => null
        };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
