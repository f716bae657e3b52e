/*
 * Builds one comma-separated line that names every overloaded channel in a list of OverloadStatus
 * items.
 */
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Converters;

public class OverLoadStatusListToStringConverter : IValueConverter
{
    public static OverLoadStatusListToStringConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        string result = string.Empty;

        if (value is IReadOnlyList<OverloadStatus> items)
        {
            // Each item is rendered by DisplayHelper.ChannelToDisplay from its signal type,
            // channel count and channel index. An empty list, or a value that is not an
            // IReadOnlyList<OverloadStatus>, gives an empty string rather than null.
            result = string.Join(", ", items.Select(x => DisplayHelper.ChannelToDisplay(x.Signal.SignalType, x.Signal.ChannelsCount, x.ChannelIndex)));
        }

        return result;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
