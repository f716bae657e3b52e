/*
 * On non-phone devices a "true" or "false" parameter replaces the bound value, and otherwise the
 * bound value passes through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Converters {
	public class OnTabletDeviceConverter : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			if (Device.Idiom != TargetIdiom.Phone) {
				// A parameter that is not a boolean leaves the bound value unchanged.
				return bool.TryParse(parameter?.ToString() ?? "", out bool onTablet)
					? onTablet
					: value;
			} else {
				return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}
	}
}
