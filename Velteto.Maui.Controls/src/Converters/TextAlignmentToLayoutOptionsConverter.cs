/*
 * Maps a TextAlignment to the matching LayoutOptions, so a view can be placed the way its text is
 * aligned. Reverse conversion is not supported.
 */
using System;
using System.Globalization;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public class TextAlignmentToLayoutOptionsConverter : IValueConverter
{
    public static TextAlignmentToLayoutOptionsConverter Instance { get; } = new();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Center and End map directly. Start, any other alignment, and anything that is not a
        // TextAlignment (including null) give LayoutOptions.Start.
        LayoutOptions result = value is TextAlignment textAlignment
                                   ? textAlignment switch
                                   {
                                       TextAlignment.Center => LayoutOptions.Center,
                                       TextAlignment.End => LayoutOptions.End,
                                       _ => LayoutOptions.Start,
                                   }
                                   : LayoutOptions.Start;
        return result;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
