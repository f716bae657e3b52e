/*
 * Negates a boxed bool in both directions and passes null through as null. Any other non-null type
 * fails the cast with InvalidCastException.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public class InvertBoolConverter : IValueConverter
{
    public static InvertBoolConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is not null ? !(bool)value : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is not null ? !(bool)value : null;
    }
}
