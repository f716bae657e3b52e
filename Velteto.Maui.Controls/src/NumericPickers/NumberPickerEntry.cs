using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velteto.Maui.Controls.NumericPickers;

/// <summary>
/// Creates the entries in the picker
/// </summary>
internal sealed class NumberPickerEntry
{
    private readonly List<double> referenceValues;

    /// <summary>
    /// Creates the entries in the picker
    /// </summary>
    /// <param name="entryValue"></param>
    /// <param name="referenceValue"></param>
    /// <param name="resolutionFactor"></param>
    /// <param name="baseResolution"></param>
    /// <param name="max"></param>
    public NumberPickerEntry(int entryValue, double referenceValue, double resolutionFactor, double baseResolution, double max)
    {
        this.Value = entryValue;
        this.ValueText = "";
        this.ResolutionFactor = resolutionFactor;

        this.referenceValues = [referenceValue];

        // The factor is a power-of-ten multiple of the base resolution, so for factor 100 and base
        // 0.01 the result is 0.0001, below the base.
        double resolutionResult = baseResolution / resolutionFactor;

        // +1 / +10 / +100 / +1000 / 10000
        if (resolutionResult >= baseResolution)
        {
            // CommaPos stays null when the factor is smaller than the base resolution; only this
            // branch assigns -1, 0 or 1.
            this.CommaPos = -1;

            if (resolutionFactor == 0.1)
            {
                // With a factor of 0.1 the two digits straddle the separator, e.g. 05 is shown as
                // 0.5.
                this.CommaPos = 1;
            }

            if (resolutionFactor == 1)
            {
                if (resolutionFactor > baseResolution)
                {
                    // A factor of 1 above a fractional base puts the separator after both digits,
                    // e.g. 12 becomes "12.".
                    this.CommaPos = 0;
                }
            }
        }

        bool isEntryInOneColumn = resolutionResult > baseResolution;
        // True when the reference value lies in the top band of this column's range, or is a
        // sub-one value in the finest fractional column; such entries are zero-padded and lose any
        // minus sign.
        bool isEntryNearMinMax = Math.Abs(referenceValue) > (resolutionFactor * 100) - baseResolution || (Math.Abs(referenceValue) < 1 && resolutionFactor < 1 && resolutionFactor == baseResolution);

        // for entryValue 0 and referenceValue smaller than -1
        bool isNegativeValueSmallBase = referenceValue >= 0 || isEntryNearMinMax;

        string converter;

        // Zero padding to two digits keeps inner columns readable as 01, 02, and gives CommaPos 1
        // the two characters it splits.
        if (isEntryInOneColumn && this.Value < 10 || this.CommaPos == 1 || isEntryNearMinMax)
        {
            converter = this.Value.ToString("D2", CultureInfo.CurrentCulture);
        }
        else
        {
            converter = this.Value.ToString(CultureInfo.CurrentCulture);
        }

        if (this.CommaPos == -1 || (this.CommaPos == null))
        {
            this.ValueText = converter;
        }

        if (this.CommaPos == 0)
        {
            this.ValueText = converter + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        }

        if (this.CommaPos == 1)
        {
            char[] numberChars = converter.ToCharArray();

            // Requires at least two characters in converter, which the D2 branch above guarantees
            // for CommaPos 1.
            this.ValueText = numberChars[0] + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + numberChars[1];
        }

        if (!isEntryInOneColumn)
        {
            if (this.CommaPos == null && this.Value == 0)
            {
                if ((resolutionFactor < 10 || referenceValue < (resolutionFactor * 100)) && resolutionFactor != baseResolution)
                {
                    // A leading zero in an upper column is blanked so the value reads as 5 rather
                    // than 0005.
                    this.ValueText = "";
                }
            }
        }

        if (resolutionFactor == baseResolution)
        {
            if (referenceValue != 0 && resolutionFactor >= 10)
            {
                // Removing the leading 1 of e.g. "100" leaves "00", appended so the last column
                // shows hundreds.
                string values = resolutionFactor.ToString(CultureInfo.InvariantCulture).TrimStart('1');
                this.ValueText += values;
            }
        }

        double resolutionFactorRounded = Math.Round(resolutionFactor, 15, MidpointRounding.AwayFromZero);
        double resolutionFactorTimes100 = resolutionFactorRounded * 100;
        double resolutionFactorDevided100 = Math.Round(resolutionFactorRounded / 100, 15, MidpointRounding.AwayFromZero);

        if (this.CommaPos == -1 && resolutionFactorRounded > baseResolution && resolutionFactorDevided100 >= baseResolution && resolutionFactorTimes100 > max)
        {
            // For 0.001 the F15 text trimmed of zeros and of "0." leaves "001"; dropping its last
            // two characters gives "0", so the label gets the prefix "0.0".
            string text = resolutionFactorRounded.ToString("F15", CultureInfo.InvariantCulture).TrimEnd('0').Remove(0, 2);

            if (text.Length == 1)
            {
                text = "";
            }
            else
            {
                text = text.Remove(text.Length - 2, 2);
            }

            string baseReso = "0" + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (resolutionFactorRounded <= 0.01)
            {
                // Only factors of 0.01 or less receive the leading "0." prefix.
                this.ValueText = baseReso + text + this.ValueText;
            }
        }

        // do not join condition to initialization
        // for 0... -1....
        if (isNegativeValueSmallBase)
        {
            // The minus sign is stripped here and, for negative references, re-added only when the
            // text is non-empty.
            this.ValueText = this.ValueText.Replace("-", "", StringComparison.CurrentCulture);
        }
        else
        {
            if (referenceValue < 0 && !string.IsNullOrEmpty(this.ValueText))
            {
                if (!this.ValueText.Contains('-', StringComparison.CurrentCulture))
                {
                    this.ValueText = "-" + this.ValueText;
                }
            }
        }
    }

    /// <summary>
    /// Returns the list with reference values
    /// </summary>
    public IReadOnlyList<double> ReferenceValues => this.referenceValues;

    /// <summary>
    /// Comma position for the text value for the current entry
    /// </summary>
    public int? CommaPos { get; }

    /// <summary>
    /// Actual value as plain or padded (-01, 01, ..., -20, 20)
    /// </summary>
    public int Value { get; }

    /// <summary>
    /// The visible text of the entry with comma if comma needed
    /// </summary>
    public string ValueText { get; }

    /// <summary>
    /// Resolution as Multifactor of the entry (-1000, -100, -10, -1, -0.1, -0.01, -0.001)
    /// </summary>
    public double ResolutionFactor { get; }

    /// <summary>
    /// Returns the string used in UI as entry
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return "Entry: " + this.ValueText;
    }

    /// <summary>
    /// Adds a new item referencing list of NumberPickerEntry items with corresponding value
    /// </summary>
    /// <param name="value"></param>
    internal void AddReferenceValue(double value)
    {
        this.referenceValues.Add(value);
    }
}
