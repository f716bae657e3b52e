/*
 * One-way binding converter that turns an AnalogOutputSystemSettingMode into its localized display
 * text from the resource table.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Properties;
using static Velteto.CmcSwift.Domain.TestSequence.AnalogOutputSystemSettingMode;

namespace Velteto.CmcSwift.Presentation.Converters
{
	public class AnalogOutputSystemSettingModeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value or a value of another type yields null, so the bound text stays empty.
			if (!(value is AnalogOutputSystemSettingMode mode)) { return null; }

			switch (mode)
			{
				case Direct: return Resources.InputModeDirect;
				case Balanced: return Resources.InputModeBalanced;
				case Fault: return Resources.InputModeFault;
				// Any mode without a case here also yields null.
				default: return null;
			}

		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Display text cannot be mapped back to a mode.
			throw new NotSupportedException();
		}
	}
}
