/*
 * One-way converter that shows a FaultType as display text through FaultHelper.ToDisplay.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Velteto.CmcSwift.Domain.TestSequence;


namespace Velteto.CmcSwift.Presentation.Converters
{
	public class FaultTypeToNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null or any value that is not a FaultType yields null instead of text.
			if (!(value is FaultType faultType)) { return null; }

            return FaultHelper.ToDisplay(faultType);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
