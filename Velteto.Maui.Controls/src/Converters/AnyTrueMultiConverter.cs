/*
 * Combines a multi-binding's values into one bool that is true when a boolean true is found. A
 * parameter of "invert", in any letter case, negates the outcome.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public class AnyTrueMultiConverter : IMultiValueConverter
{
    public static AnyTrueMultiConverter Instance { get; } = new();

    public object Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        bool ConvertCore()
        {
            if (values == null)
            {
                return false;
            }

            foreach (object? value in values)
            {
                // Values are checked in order, and a non-bool ends the scan with false. So [false,
                // null, true] gives false, while [true, null] gives true.
                if (value is not bool flag)
                {
                    return false;
                }

                if (flag)
                {
                    return true;
                }
            }

            return false;
        }

        bool invert = string.Equals(parameter as string, "invert", StringComparison.OrdinalIgnoreCase);
        bool result = ConvertCore();
        return invert ? !result : result;
    }

    public object[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
