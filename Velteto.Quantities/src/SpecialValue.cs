using System.Collections.Generic;

namespace Velteto.Quantities;

/// <summary>
/// A display value shown as a text instead of a number; parsing accepts the text and the additional strings.
/// </summary>
public sealed class SpecialValue
{
    public SpecialValue(double value, string displayText, params string[] additionalParsingStrings)
    {
        this.Value = value;
        this.DisplayText = displayText;
        this.AdditionalParsingStrings = additionalParsingStrings;
    }

    public double Value { get; }

    public string DisplayText { get; }

    public IReadOnlyList<string> AdditionalParsingStrings { get; }
}
