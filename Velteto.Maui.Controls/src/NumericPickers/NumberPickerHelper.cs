using Velteto.Quantities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Waf.Foundation;

namespace Velteto.Maui.Controls.NumericPickers;

/// <summary>
/// Provides static methods to facilitate working with the custom picker
/// </summary>
internal static class NumberPickerHelper
{
    /// <summary>
    /// example base unit is: V * 1e-3(kv) -> will display 1000V ad 1V
    /// </summary>
    /// <returns></returns>
    /// <param name="quantity"></param>
    public static double ToActiveUnitValue(QuantityBase quantity)
    {
        // The multiplier is discarded; callers only need the value in the active unit.
        return quantity.GetDisplayValue(quantity.Value, out Multiplier _);
    }

    /// <summary>
    /// example base unit is: V * 1e-3(kv) -> will display 1000V ad 1V
    /// </summary>
    /// <returns></returns>
    /// <param name="quantity"></param>
    /// <param name="minMaxValue"></param>
    public static double ToActiveUnitRangeValue(QuantityBase quantity, double minMaxValue)
    {
        return quantity.GetDisplayValue(minMaxValue, out Multiplier _);
    }

    /// <summary>
    /// Get the Min value for pickers
    /// </summary>
    /// <param name="quantity"></param>
    /// <returns></returns>
    public static double GetPickerMin(QuantityBase quantity)
    {
        // set as 0
        double pickerMin = Math.Max(0, (double)quantity.MinValue.GetValueOrDefault());

        // Angles in degrees get a fixed lower bound so the picker spans -179.99 to the maximum,
        // 180 when none is set.
        if (quantity.Unit.Units[0].Text == "°")
        {
            pickerMin = -179.99;
        }

        return ToActiveUnitRangeValue(quantity, pickerMin);
    }

    /// <summary>
    /// Get the Max value for pickers
    /// </summary>
    /// <param name="quantity"></param>
    /// <returns></returns>
    public static double GetPickerMax(QuantityBase quantity)
    {
        return ToActiveUnitRangeValue(quantity, (double)(quantity.MaxValue ?? 180));
    }

    /// <summary>
    /// The weighted list with the entries and data needed to build the picker. Positive values
    /// should contain a positive "+", because it will give more stable results.
    /// </summary>
    /// <param name="quantity"></param>
    /// <returns></returns>
    public static IReadOnlyList<NumberPickerColumn> GeneratePickerData(QuantityBase quantity)
    {
        bool decreaseCondition(int hc) => hc <= 0;
        bool increaseCondition(int hd) => hd < 100;

        // list with picker columns and their picker value entries
        List<NumberPickerColumn> pickerColumns = [];

        // calculate all picker entries (.NET cast of e.g 0.012340000001 to 0.01234)
        double activeUnitResolution = quantity.GetDisplayResolution();

        // resolution as multiple of quantity (eg. milli, micro, kilo, etc.)
        double resolution = activeUnitResolution / quantity.Multiplier.Factor;

        // picker min and max from Quantity with multiplier of active unit (IEC-61850 ActiveUnit)
        double min = NumberPickerHelper.GetPickerMin(quantity);
        double max = NumberPickerHelper.GetPickerMax(quantity);

        // force return based on max components
        int entries = (int)(Math.Round((max - min) / resolution, MidpointRounding.AwayFromZero));
        // Ranges of a million steps or more, or a quantity with validation errors, yield no
        // columns and callers must handle an empty list.
        if (entries >= 1_000_000 || ((ValidatableModel)quantity).HasErrors)
        {
            return pickerColumns;
        }

        // Four columns of two digits each cover up to eight digits of min/resolution, matching the
        // 8-wide padding below.
        pickerColumns.Add(new NumberPickerColumn());
        pickerColumns.Add(new NumberPickerColumn());
        pickerColumns.Add(new NumberPickerColumn());
        pickerColumns.Add(new NumberPickerColumn());

        // start position
        double start = min;

        // Create the headers for better readability
        string signString = min < 0 ? "-" : ""; // Cannot make the 0 a "+0" because of counting algorithm

        // split into multiple columns from resolution
        string res = (min / resolution).ToString(CultureInfo.InvariantCulture).Replace("-", "", StringComparison.InvariantCulture).PadLeft(8, '0');
        int first = int.Parse(string.Concat(signString, res.AsSpan(0, 2)), CultureInfo.InvariantCulture);
        int second = int.Parse(string.Concat(signString, res.AsSpan(2, 2)), CultureInfo.InvariantCulture);
        int third = int.Parse(string.Concat(signString, res.AsSpan(4, 2)), CultureInfo.InvariantCulture);
        int fourth = int.Parse(string.Concat(signString, res.AsSpan(6, 2)), CultureInfo.InvariantCulture);

        // Negative ranges count digits up towards 0 from -99; once start reaches 0 the condition
        // switches so counting continues to 99.
        Func<int, bool> condition = start < 0 ? decreaseCondition : increaseCondition;

        while (start <= max)
        {
            // start from the residual value of 00
            for (int i = first; condition(i) && start <= max || start == min; i++)
            {
                NumberPickerEntry entryOne = new NumberPickerEntry(i, start, resolution * 1000000, resolution, max);
                pickerColumns[^4].AddPickerEntry(entryOne);

                for (int j = second; condition(j) && start <= max || start == min; j++)
                {
                    NumberPickerEntry entryTwo = new NumberPickerEntry(j, start, resolution * 10000, resolution, max);
                    pickerColumns[^3].AddPickerEntry(entryTwo);

                    for (int k = third; condition(k) && start <= max || start == min; k++)
                    {
                        NumberPickerEntry entryThree = new NumberPickerEntry(k, start, resolution * 100, resolution, max);
                        pickerColumns[^2].AddPickerEntry(entryThree);

                        for (int l = fourth; condition(l) && start <= max || start == min; l++)
                        {
                            pickerColumns[^1].AddPickerEntry(new NumberPickerEntry(l, start, resolution, resolution, max));

                            // increase reference
                            entryOne.AddReferenceValue(start);
                            entryTwo.AddReferenceValue(start);
                            entryThree.AddReferenceValue(start);

                            // next step
                            start = QMath.RoundAbsolute(start += resolution, resolution);

                            if (start == 0)
                            {
                                condition = increaseCondition;

                                // At zero a fresh unsigned entry is added, so positive values get
                                // their own entry apart from the negative -0 one.
                                entryThree = new NumberPickerEntry(0, 0, resolution * 100, resolution, max);
                                pickerColumns[^2].AddPickerEntry(entryThree);
                            }
                        }

                        // prepare fourth for negative values
                        fourth = start < 0 ? -99 : 0;
                    }

                    // prepare third for negative values
                    third = start < 0 ? -99 : 0;
                }

                // prepare second for negative values
                second = start < 0 ? -99 : 0;
            }

            // prepare first for negative values
            first = start < 0 ? -99 : 0;
        }

        // remove empty columns
        foreach (NumberPickerColumn column in pickerColumns.Where(c => c.PickerEntries.Count == 1).ToArray())
        {
            _ = pickerColumns.Remove(column);
        }

        return pickerColumns;
    }

    /// <summary>
    /// Returns the ramped value as string for the UI, which can be shown instead of the true rampedValue
    /// </summary>
    /// <param name="pickerColumns"></param>
    /// <param name="GetColumnItemPosition"></param>
    /// <param name="actualComponent"></param>
    public static string RampedValueActual(IReadOnlyList<NumberPickerColumn> pickerColumns, Func<int, int> GetColumnItemPosition, int actualComponent = -1)
    {
        string commaSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        string minus = "-";
        string sumText = "";
        int isPositive = 0;

        for (int i = 0; i < pickerColumns.Count; i++)
        {
            int valueText = GetColumnItemPosition(i);

            // GetColumnItemPosition must return a valid index into that column's entries or the
            // indexer throws.
            NumberPickerEntry entry = pickerColumns[i].PickerEntries[valueText];
            string texto = entry.Value.ToString(CultureInfo.CurrentCulture).Replace(minus, "", StringComparison.CurrentCulture).Replace(commaSeparator, "", StringComparison.CurrentCulture);

            // add the additional comma at the right comma position
            if (entry.ValueText.Contains(commaSeparator, StringComparison.CurrentCulture))
            {
                if (entry.CommaPos == 0)
                {
                    texto += commaSeparator;
                }
                else if (entry.CommaPos == 1)
                {
                    if (texto.Length == 1)
                    {
                        // A single-digit value in a straddling column, e.g. 5, reads as 0.5.
                        texto = 0 + commaSeparator + texto;
                    }
                    else
                    {
                        texto = texto[..1] + commaSeparator + texto[1..2];
                    }
                }
            }

            // add the leading 0 (01, 02, ..., 0.01, 0.02, -0.01, ...)
            if (!string.IsNullOrEmpty(sumText))
            {
                // Once text exists, inner columns are padded to two digits so 12 and 5 join as
                // 1205.
                if (texto.Replace(commaSeparator, "", StringComparison.CurrentCulture).Length == 1)
                {
                    texto = "0" + texto;
                }

                if (texto.Replace(commaSeparator, "", StringComparison.CurrentCulture).Length == 0)
                {
                    texto = "00";
                }
            }

            // add the minus sign
            if (string.IsNullOrEmpty(sumText) && entry.ValueText.Length >= 1)
            {
                if (entry.ReferenceValues[0] < 0)
                {
                    sumText = "-";
                }
            }

            // Blank leading columns contribute nothing until a visible digit starts the text.
            if (!string.IsNullOrEmpty(entry.ValueText) || !string.IsNullOrEmpty(sumText))
            {
                sumText += texto.Replace("-", "", StringComparison.CurrentCulture);
            }

            if (i == 0 && entry.ResolutionFactor <= 0.01)
            {
                // For fine first columns the label already holds the "0.0" prefix, so it replaces
                // the built text.
                sumText = entry.ValueText;
            }

            if (i == pickerColumns.Count - 1 && entry.ResolutionFactor >= 10)
            {
                string values = entry.ResolutionFactor.ToString(CultureInfo.InvariantCulture).TrimStart('1');
                sumText += values;
            }

            if (i == pickerColumns.Count - 1 && i == actualComponent)
            {
                isPositive = entry.ReferenceValues[0] >= 0 ? 1 : -1;
            }
        }

        // When the last column is the one being moved, its entry's sign decides the result's sign.
        if (isPositive != 0 && actualComponent != -1)
        {
            if (isPositive == 1)
            {
                sumText = sumText.Replace(minus, "", StringComparison.CurrentCulture);
            }

            if (isPositive == -1)
            {
                if (!sumText.Contains(minus, StringComparison.CurrentCulture))
                {
                    sumText = minus + sumText;
                }
            }
        }

        return sumText;
    }

    /// <summary>
    /// If the value was entered outside the upper and lower limits, then the max and min values are assigned
    /// </summary>
    /// <param name="newRampedValue"></param>
    /// <param name="quantity"></param>
    /// <returns></returns>
    public static double EnsureMinMaxRange(double newRampedValue, QuantityBase quantity)
    {
        double minValue = GetPickerMin(quantity);
        double maxValue = GetPickerMax(quantity);

        // Clamps to the picker's display-unit limits, not the raw quantity limits.
        if (newRampedValue < minValue)
        {
            newRampedValue = minValue;
        }

        if (newRampedValue > maxValue)
        {
            newRampedValue = maxValue;
        }

        return newRampedValue;
    }
}
