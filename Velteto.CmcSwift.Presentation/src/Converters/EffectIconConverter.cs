/*
 * Selects the glyph string for the effect of an EventItem, covering only BinaryInputClose and
 * BinaryInputOpen. EffectIconAutomationConverter gives the matching ids "LowHigh" and "HighLow"
 * for the same two types.
 */
using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter converts the EventItemType of an EventItem into its corresponding icon.
/// </summary>
public class EffectIconConverter : IValueConverter
{
    public static EffectIconConverter Instance { get; } = new();

    /// <summary>
    /// Close and open map to two different glyphs. Null, non-EventItem values and every other
    /// EventItemType give null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryInputClose => "\ue918",
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryInputOpen => "\ue917",
            _ => null
        };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
