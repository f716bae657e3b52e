using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Properties;
using System.Text.RegularExpressions;

namespace Velteto.CmcSwift.Presentation.Converters;

/// <summary>
/// This converter takes a type of an auxiliary DC safety and provides a correct corresponding text.
/// </summary>
public partial class AuxDCSafetyStateToTextConverter : IValueConverter
{
    public static AuxDCSafetyStateToTextConverter Instance { get; } = new();

    public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Only the two safe states have text here; every other state gives null.
        string? msg = value switch
        {
            SafetyState.SafeLocked => Resources.SafetyInterlockKey,
            SafetyState.Safe => Resources.SafetySafeToWire,
            _ => null
        };

        return TrimNewLineAndSpaces(msg);
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();


    /// <summary>
    /// Flattens a resource text into one line so the auxiliary DC label does not wrap where the
    /// resource has line breaks.
    /// </summary>
    private static string? TrimNewLineAndSpaces(string? value)
    {
        // Null or empty input is returned unchanged, which also covers unknown safety states
        // mapped to null above.
        if(string.IsNullOrEmpty(value))
        {
            return value;
        }

        //Remove the the all spaces except the first one
        value = value.Replace(Environment.NewLine, "", StringComparison.Ordinal);

        // Any run of whitespace, including tabs or leftover line breaks from another platform's
        // newline, collapses to a single space, e.g. "Safe  to\twire" becomes "Safe to wire".
        return GetMultipleSpaces().Replace(value, " ");
    }

    //Get the regular expression for removing additional spaces, only to be used as instance of compiled regex
    [GeneratedRegex(@"\s+")]
    private static partial Regex GetMultipleSpaces();
}
