/*
 * Negates a Thickness on the sides named by the parameter and zeroes the other sides. The
 * parameter is parsed by PaddingConverter.ParseParameter.
 */
using System;
using System.Globalization;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

/// <summary>
///     Inverts padding value based on string parameter
/// </summary>
public class InvertPaddingConverter : IValueConverter
{
    public static InvertPaddingConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // A null value is returned as is. A non-Thickness value fails the unboxing cast below.
        if (value == null)
            return value;
        var thickness = (Thickness)value;
        if (thickness.IsEmpty || thickness.IsNaN)
            return thickness;
        (bool left, bool top, bool right, bool bottom) = PaddingConverter.ParseParameter(parameter);
        // For example, Thickness(4, 8, 4, 8) with "Left,Top" gives (-4, -8, 0, 0). Without a
        // string parameter, all four sides are negated.
        return new Thickness(left ? -thickness.Left : 0,
                             top ? -thickness.Top : 0,
                             right ? -thickness.Right : 0,
                             bottom ? -thickness.Bottom : 0);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
