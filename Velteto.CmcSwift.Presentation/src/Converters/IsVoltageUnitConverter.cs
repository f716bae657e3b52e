/*
 * One-way converter that reports whether a bound unit is a MultiVolt, with an optional "!"
 * parameter to invert the answer.
 */
using System;
using Xamarin.Forms;
using Velteto.CmcSwift.Domain.Units;
using System.Globalization;

namespace Velteto.CmcSwift.Presentation.Converters {
	public class IsVoltageUnitConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Null or any other unit type counts as not a voltage.
			var isVoltage = value is MultiVolt;
			var type = parameter as string;
			if (type != null && type == "!") {
				return !isVoltage;
			}
			return isVoltage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
