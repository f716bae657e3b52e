/*
 * Exposes six shared converters that compare a bound value with the converter parameter and return
 * a bool. They differ only in how they judge the sign from CompareTo. Numbers and numeric strings
 * are both compared as doubles.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Velteto.Maui.Controls.Converters;

public static class CompareConverter
{
    public static IValueConverter Smaller { get; } = new CompareBaseConverter(x => x < 0);

    public static IValueConverter SmallerOrEqual { get; } = new CompareBaseConverter(x => x <= 0);

    public static IValueConverter Equal { get; } = new CompareBaseConverter(x => x == 0);

    public static IValueConverter NotEqual { get; } = new CompareBaseConverter(x => x != 0);

    public static IValueConverter GreaterOrEqual { get; } = new CompareBaseConverter(x => x >= 0);

    public static IValueConverter Greater { get; } = new CompareBaseConverter(x => x > 0);

    private sealed class CompareBaseConverter : IValueConverter
    {
        /// <summary>
        /// Maps the sign of value.CompareTo(parameter) to the result; for example, Greater accepts
        /// only a positive sign.
        /// </summary>
        private readonly Func<int, bool> evaluateCondition;

        public CompareBaseConverter(Func<int, bool> evaluateCondition)
        {
            this.evaluateCondition = evaluateCondition;
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            IComparable value1;
            // The bound value is parsed with the binding culture, so under a culture with a comma
            // decimal separator "3,5" becomes 3.5. A string that cannot be parsed gives null
            // rather than false.
            switch (value)
            {
                case string s1 when double.TryParse(s1, culture, out var d1):
                    value1 = d1;
                    break;
                case string:
                    return null;
                case IConvertible conv1:
                    value1 = conv1.ToDouble(culture);
                    break;
                case IComparable conv2:
                    value1 = conv2;
                    break;
                default:
                    return null;
            }

            IComparable value2;
            // The parameter is always read with the invariant culture, and a missing parameter
            // counts as 0. With value 3.5 and parameter "2", CompareTo returns 1 and Greater
            // yields true.
            switch (parameter)
            {
                case string s2 when double.TryParse(s2, CultureInfo.InvariantCulture, out double d2):
                    value2 = d2;
                    break;
                case string:
                    return null;
                case IConvertible conv:
                    value2 = conv.ToDouble(CultureInfo.InvariantCulture);
                    break;
                case IComparable comp:
                    value2 = comp;
                    break;
                default:
                    value2 = 0d;
                    break;
            }

            return evaluateCondition(value1.CompareTo(value2));
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
