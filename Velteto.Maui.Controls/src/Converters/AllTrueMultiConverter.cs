/*
 * Combines a multi-binding's values into one bool that is true only when every value is a boxed
 * bool true. A parameter of "invert", in any letter case, negates the result.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public class AllTrueMultiConverter : IMultiValueConverter
{
    public static AllTrueMultiConverter Instance { get; } = new();

    public object Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        bool ConvertCore()
        {
            if (values == null)
            {
                return false;
            }

            // Any null, non-bool or false entry ends the loop with false. So an empty array yields
            // true, while a null array yields false.
            foreach (object? value in values)
            {
                if (value is true)
                {
                    continue;
                }

                return false;
            }

            return true;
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
