/*
 * Picks one element of a bound IList, using the converter parameter as the index.
 */
using System.Collections;

namespace Velteto.CmcSwift.Presentation.Converters;

public class ListToItemConverter : IValueConverter
{
    public static ListToItemConverter Instance { get; } = new ListToItemConverter();

    public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The parameter is parsed from its ToString(), so an int or a numeric string both work.
        // For example, "2" on a three-item list returns the third item, while "3", a non-number or
        // a non-list value gives null.
        if(value is IList list
            && parameter != null
            && int.TryParse(parameter.ToString(), out int index)
            && list.Count > index)
        {
            return list[index];
        }
        return null;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}
