/*
 * Defines a MAUI page that serves as the analog outputs view and forwards the view interface's
 * action sheet and binding context to the page's own members. A shared converter shows each
 * neutral config model by its DisplayName. A static template builds a two-entry row for a ratio
 * and its secondary value.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;
using System.Waf.Applications;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// Interaction logic for AnalogOutputsView.
/// </summary>
public partial class AnalogOutputsView : OContentPage, IAnalogOutputsView
{
	/// <summary>
	/// One shared instance; it turns a neutral config model into its DisplayName and anything else
	/// into null.
	/// </summary>
	public static IValueConverter NeutralConfigToDisplay { get; } = new NeutralConfigToDisplayConverter();

	/// <summary>
	/// Each use builds a new grid: the ratio entry in column 0, the fixed-width "@" label in column
	/// 1 and the secondary entry in column 2, with the two star columns sharing the remaining width
	/// equally.
	/// </summary>
	private static DataTemplate RatioRatioSettingTemplate { get; } = new DataTemplate(() =>
	{
		var grid = new Grid
		{
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
			},
		};

		var ratioEntry = new OQuantityEntry { AutomationId = "entry1" };
		// Binding paths resolve against the item's BindingContext, so the item must expose Ratio
		// and Secondary.
		ratioEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("Ratio"));
		// No SetColumn call is needed here because the grid column defaults to 0.
		grid.Children.Add(ratioEntry);

		var separator = new Label
		{
			Text = "@",
			WidthRequest = 30d,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(0d, 0d, 5d, 0d),
		};
		Grid.SetColumn(separator, 1);
		grid.Children.Add(separator);

		var secondaryEntry = new OQuantityEntry { AutomationId = "entry2" };
		Grid.SetColumn(secondaryEntry, 2);
		secondaryEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("Secondary"));
		grid.Children.Add(secondaryEntry);

		return grid;
	});

	/// <summary>
	/// Forwards to the page's own action sheet, so the task yields the chosen button's text.
	/// </summary>
	Task<string> IAnalogOutputsView.DisplayActionSheet(string title, string cancel, string destruction, string[] buttons) => DisplayActionSheet(title, cancel, destruction, buttons);

	/// <summary>
	/// Setting the view model through the interface sets the page's BindingContext, which drives
	/// all page bindings.
	/// </summary>
	object System.Waf.Applications.IView.BindingContext { get => BindingContext; set => BindingContext = value; }

	private class NeutralConfigToDisplayConverter : DisplayItemBaseConverter
	{
		public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			var config = value as AnalogOutputNeutralConfigModel;
			// Null or any other type yields null instead of throwing.
			if (config is null)
			{
				return null;
			}

			return config.DisplayName;
		}
	}
}
