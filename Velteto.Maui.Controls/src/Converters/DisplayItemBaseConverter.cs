/*
 * Base for converters that turn an item into display text. It supplies a reverse conversion that
 * searches a list passed as the parameter.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public abstract class DisplayItemBaseConverter : IValueConverter
{
    public abstract object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture);

    public virtual object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        if (parameter is not IList items)
            return BindableProperty.UnsetValue;

        // Each item is rendered through Convert with a null culture, and the first item whose text
        // equals the incoming value is returned. A missing list or no match gives UnsetValue.
        return items.Cast<object>()
                    .Select(x => (Value: x, Text: (string?)Convert(x, typeof(string), null, null)))
                    .ToArray()
                    .Where(x => x.Text?.Equals(value) ?? false)
                    .FirstOrDefault()
                    .Value ?? BindableProperty.UnsetValue;
    }
}
