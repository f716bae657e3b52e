/*
 * Reports whether the bound value has content; a parameter of "invert" negates the answer.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public class IsNotNullOrEmptyConverter : IValueConverter
{
    public static IsNotNullOrEmptyConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        bool invert   = string.Equals(parameter as string, "invert", StringComparison.OrdinalIgnoreCase);
        var  stringVal = value as string;
        // A non-string object counts as present whenever it is non-null, so 0 gives true, while
        // null and "" give false.
        bool result = value != null && (stringVal == null || !string.IsNullOrEmpty(stringVal));
        return invert ? !result : result;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
