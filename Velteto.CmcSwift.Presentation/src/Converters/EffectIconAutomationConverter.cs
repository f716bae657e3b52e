using Velteto.CmcSwift.Domain.TestResults;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter converts the EventItemType of the EffectOnBinaryOutput EventItem type to the id for
/// AutomationProperties.AutomationId
/// </summary>
public class EffectIconAutomationConverter : IValueConverter
{
    public static EffectIconAutomationConverter Instance { get; } = new();

    /// <summary>
    /// Maps the output effect types to automation ids for UI tests; any other event or value gives
    /// null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value switch
        {
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryInputClose => "LowHigh",
            EventItem eventItem when eventItem.EventItemType is EventItemType.BinaryInputOpen => "HighLow",
            _ => null
        };

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
