/*
 * One-way converter that tests whether a bound value is numerically greater than the number given
 * as the converter parameter.
 */
using System;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Converters {
    public class GreaterThanConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Both sides go through ToString and double.TryParse with the current culture, so
            // value 5 with parameter "3" gives true.
            if (value != null)
                if (double.TryParse(value.ToString(), out double dValue))
                    if (parameter != null)
                        if (double.TryParse(parameter.ToString(), out double subtrahend))
                            return dValue > subtrahend;
            // A null or unparsable value or parameter gives false.
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
