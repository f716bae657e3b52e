/*
 * Turns numbers into display text and parses text back. Format first checks special values, then
 * builds a custom numeric pattern from a fixed format string, from the resolution scaled by unit
 * factor and multiplier, or from a count of significant digits; Parse likewise matches special
 * texts before reading a number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velteto.Quantities;

public class UnitFormat
{
    private readonly double resolution;
    private readonly uint? significantDigits;
    private readonly string? formatString;

    public UnitFormat(double resolution = 0.001, Multiplier? fixedMultiplier = null, uint? significantDigits = null, string? formatString = null, IReadOnlyList<SpecialValue>? specialValues = null)
    {
        if (significantDigits is < 1 or > 15)
        {
            throw new ArgumentOutOfRangeException(nameof(significantDigits), "Must be in the range of [1, 15] or Null.");
        }

        this.resolution = resolution;
        this.FixedMultiplier = fixedMultiplier;
        this.significantDigits = significantDigits;
        this.formatString = formatString;
        this.SpecialValues = specialValues ?? Array.Empty<SpecialValue>();

        // Values are compared with double equality, so two special values both set to NaN also
        // count as duplicates.
        if (this.SpecialValues.Select(x => x.Value).Distinct().Count() != this.SpecialValues.Count)
        {
            throw new ArgumentException("The provided SpecialValues have not unique Value(s)", nameof(specialValues));
        }
    }

    public Multiplier? FixedMultiplier { get; }

    public IReadOnlyList<SpecialValue> SpecialValues { get; }

    /// <summary>
    /// Dividing by the unit factor rescales the resolution, e.g. 0.001 with a factor of 1000 gives
    /// 0.000001.
    /// </summary>
    public double GetResolution(double unitFactor)
    {
        return this.resolution / unitFactor;
    }

    public string Format(double value, Multiplier? multiplier, double unitFactor, Unit? unit)
    {
        // Equals rather than ==, so a special value of NaN matches a NaN value.
        var specialValue = this.SpecialValues.FirstOrDefault(x => x.Value.Equals(value));
        if (specialValue is not null)
        {
            return specialValue.DisplayText;
        }

        var formatString = value.ToString(this.GetFormatString(value, multiplier, unitFactor), CultureInfo.CurrentCulture);
        // The multiplier text goes before the unit text; with neither present, Join leaves off the
        // separating space.
        return unit is not null ? Join(formatString, multiplier?.ToString() + unit.Text, " ") : formatString;
    }

    internal string GetFormatString(double value, Multiplier? multiplier, double unitFactor = 1.0)
    {
        static int GetDigits(double y)
        {
            if (double.IsInfinity(y))
            {
                return 0;
            }

            var exponent = QMath.Exponent(y);

            return exponent < 0 ? -exponent : 0;
        }

        if (this.formatString is not null)
        {
            return this.formatString;
        }

        int fractionDigits = 0;
        if (this.significantDigits is null)
        {
            var m = multiplier ?? Multiplier.None;
            // Fraction digits come from the scaled resolution: if its exponent is -3 the pattern
            // is "0.000", while an exponent of zero or more gives "0" with no fraction.
            fractionDigits = GetDigits(this.GetResolution(unitFactor) / m.Factor);
        }
        else
        {
            if (!double.IsInfinity(value) && !double.IsNaN(value))
            {
                var exponent = QMath.Exponent(value);
                // Exponents below -1 are clamped to -1, so with 3 significant digits an exponent
                // of 2 gives no fraction digits and any small value gives 3; NaN and infinities
                // keep "0".
                exponent = exponent < -1 ? -1 : exponent;

                fractionDigits = Math.Max((int)this.significantDigits.Value - exponent - 1, 0);
            }
        }

        return "0" + (fractionDigits > 0 ? "." + new string('0', fractionDigits) : "");
    }

    internal double Parse(string text)
    {
        text = text.Trim();

        // Display texts are tried before additional parsing strings, both compared
        // case-insensitively in the current culture.
        var specialValue = this.SpecialValues.FirstOrDefault(x => x.DisplayText.Equals(text, StringComparison.CurrentCultureIgnoreCase));
        if (specialValue is not null)
        {
            return specialValue.Value;
        }

        specialValue = this.SpecialValues.FirstOrDefault(x => x.AdditionalParsingStrings.Any(y => y.Equals(text, StringComparison.CurrentCultureIgnoreCase)));
        if (specialValue is not null)
        {
            return specialValue.Value;
        }

        var decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        // Both '.' and ',' become the culture's decimal separator, so "1,5" and "1.5" parse alike
        // in any culture; text that is still not a number makes double.Parse throw.
        text = text.Replace(".", decimalSeparator, StringComparison.CurrentCulture).Replace(",", decimalSeparator, StringComparison.CurrentCulture);

        return double.Parse(text, CultureInfo.CurrentCulture);
    }

    internal static string Join(string first, string second, string separator)
    {
        if (string.IsNullOrEmpty(second))
        {
            return first;
        }
        return first + separator + second;
    }
}
