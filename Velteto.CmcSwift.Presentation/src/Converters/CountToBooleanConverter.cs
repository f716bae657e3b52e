/*
 * One-way converter that turns a nullable integer count into a boolean, either testing it against
 * a number given as the parameter or testing it against zero.
 */
using System;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Converters {
    public class CountToBooleanConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A numeric parameter takes priority: value 3 with parameter "3" gives false, and with
            // parameter "2" gives true.
            if (parameter != null && int.TryParse(parameter.ToString(), out int result))
                return (int?)value != result;

            // The "!" parameter inverts the zero test, so a count of 0 gives true.
            if (parameter != null && parameter.ToString() == "!")
                return (int?)value == 0;
            else
                return (int?)value != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
