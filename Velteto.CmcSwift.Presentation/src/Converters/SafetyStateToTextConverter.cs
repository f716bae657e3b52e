/*
 * Maps a SafetyState to the SafetyWaitUntilReady, SafetyInterlockKey or SafetySafeToWire resource
 * text. Unlike AuxDCSafetyStateToTextConverter, it also covers the not-ready states and returns
 * the texts without stripping line breaks or spaces.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Properties;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter takes a type of a safety state and provides a correct corresponding text.
/// </summary>
public class SafetyStateToTextConverter : IValueConverter
{
    public static SafetyStateToTextConverter Instance { get; } = new();

    /// <summary>
    /// NotReady and Unconfirmed share the same wait text. Any other state, and any non-SafetyState
    /// value including null, gives null.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture) =>
        value is SafetyState
            ? (SafetyState)value switch
              {
                  SafetyState.NotReady or SafetyState.Unconfirmed => Resources.SafetyWaitUntilReady,
                  SafetyState.SafeLocked => Resources.SafetyInterlockKey,
                  SafetyState.Safe => Resources.SafetySafeToWire,
                  _ => null
              }
            : null;

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
