/*
 * Keeps only the sides of a Thickness named in the converter parameter and sets the rest to zero.
 * Its parameter parser is shared with InvertPaddingConverter.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Globalization;
using System.Linq;

namespace Velteto.Maui.Controls.Converters;

/// <summary>
///     PaddingConverter is used to show actually hidden bounding img border. It is used to adjust content when CheckBox
///     image is bigger, because of shadow around.
/// </summary>
public class PaddingConverter : IValueConverter
{
    public static PaddingConverter Instance { get; } = new();

    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Null passes through before the Thickness unboxing, which would fail on any other type.
        if (value == null)
            return value;
        var thickness = (Thickness)value;
        if (thickness.IsEmpty || thickness.IsNaN)
            return thickness;
        (bool left, bool top, bool right, bool bottom) = ParseParameter(parameter);
        return new Thickness(left ? thickness.Left : 0, top ? thickness.Top : 0, right ? thickness.Right : 0, bottom ? thickness.Bottom : 0);
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
    { throw new NotSupportedException(); }

    /// <summary>
    /// With a null or non-string parameter, all four sides are selected. A string selects only the
    /// sides whose names appear among its comma-separated parts, ignoring letter case.
    /// </summary>
    internal static (bool left, bool top, bool right, bool bottom) ParseParameter(object? parameter)
    {
        (bool left, bool top, bool right, bool bottom) result          = (true, true, true, true);
        if (parameter is string s)
        {
            // Parts are not trimmed, so "Left, Top" selects only Left. A string that names no side
            // selects none, which turns any thickness into zero.
            string[] array = s.Split(',');
            result = (array.Contains("Left", StringComparer.OrdinalIgnoreCase),
                      array.Contains("Top", StringComparer.OrdinalIgnoreCase),
                      array.Contains("Right", StringComparer.OrdinalIgnoreCase),
                      array.Contains("Bottom", StringComparer.OrdinalIgnoreCase));
        }

        return result;
    }
}
