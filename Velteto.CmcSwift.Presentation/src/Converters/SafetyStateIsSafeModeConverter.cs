using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Converters;

public sealed class SafetyStateIsSafeModeConverter : IValueConverter
{
    public static SafetyStateIsSafeModeConverter Instance { get; } = new();

    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is SafetyState state)
        {
            // Only the interlock-key (locked) and safe-to-wire states count as safe mode; a non-state
            // value gives null.
            return state is SafetyState.SafeLocked or SafetyState.Safe;
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
