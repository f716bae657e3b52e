/*
 * Picks a header color for an analog output signal from a boolean binding value and a string
 * parameter naming the header part, blue for true and red for false.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Converters
{
	internal class AnalogOutputSignalColorConverter : IValueConverter
	{
        /// <summary>
        /// The converter keeps no state, so this one shared instance serves every binding.
        /// </summary>
        public static AnalogOutputSignalColorConverter Instance { get; } = new AnalogOutputSignalColorConverter();

        /// <summary>
        /// Only a boxed true counts as true, so null or non-bool values take the Pomegranate arms.
        /// For example, false with "HeaderBorder" gives Pomegranate50, and any other parameter
        /// gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value is true, parameter) switch {
                (false, "HeaderBackground") => OColors.Pomegranate100,
                (true, "HeaderBackground") => OColors.FrenchBlue100,
                (false, "HeaderBorder") => OColors.Pomegranate50,
                (true, "HeaderBorder") => OColors.FrenchBlue50,
                _ => null,
            };

        /// <summary>
        /// Conversion works one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
