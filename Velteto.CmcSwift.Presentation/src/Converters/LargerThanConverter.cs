/*
 * One-way converter that compares a double or int value against a threshold given as a string
 * parameter.
 */
using System;
using Xamarin.Forms;
using System.Globalization;

namespace Velteto.CmcSwift.Presentation.Converters {
	public class LargerThanConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Parsing uses the invariant culture, so "2.5" works in every locale, and value 3
			// gives true. A parameter that is not a string fails the cast.
			if (double.TryParse((string)(parameter ?? ""), NumberStyles.Number, CultureInfo.InvariantCulture, out double target)) {
				if (value is double d) {
					return d > target;
				} else if (value is int i) {
					return i > target;
				}
			}
			// Other value types give false.
			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
