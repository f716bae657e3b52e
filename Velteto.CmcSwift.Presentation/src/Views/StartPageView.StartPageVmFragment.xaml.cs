/*
 * Builds the start page around a view model and defines two code-built item templates for binary
 * input signals. The constructor makes the injected view model the page's binding context before
 * the XAML content loads. Both templates bind against each item's signal, reaching its settings
 * through the Config path. The header shows an index and an editable name; the detail adds a
 * contact type picker and a nominal voltage line.
 */
using System;
using System.Linq;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Presentation.Helpers;
using Velteto.CmcSwift.Presentation.ViewModels;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

[XamlFilePath("Views\\StartPageView.xaml")]
public partial class StartPageView : OContentPage, IStartPageView
{
	public StartPageView(StartPageVM viewModel)
	{
		// Set before InitializeComponent so the XAML-created elements inherit the view model as
		// soon as they are built.
		BindingContext = viewModel;
        InitializeComponent();
    }

	// Row for a binary input: its number and its editable name.
	private static DataTemplate CreateBinaryInputHeaderTemplate()
	{
		// The factory runs once per templated item, so every row gets its own controls and
		// bindings.
		return new DataTemplate(() =>
		{
			var indexLabel = new Label();
			indexLabel.SetBinding(Label.TextProperty, new Binding("Config.Index", BindingMode.OneWay));

			var nameEntry = new Entry();
			// TwoWay writes typed text back to the signal's Name.
			nameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(BinaryInputSignal.Name), BindingMode.TwoWay));

			var layout = new HorizontalStackLayout();
			layout.Children.Add(indexLabel);
			layout.Children.Add(nameEntry);
			return layout;
		});
	}

	// Details for a binary input: name, contact type and nominal voltage.
	private static DataTemplate CreateBinaryInputDetailTemplate()
	{
		return new DataTemplate(() =>
		{
			var nameEntry = new Entry();
			nameEntry.SetBinding(Entry.TextProperty, new Binding(nameof(BinaryInputSignal.Name), BindingMode.TwoWay));

			// Lists every BinaryContactType value, built again for each templated item.
			var contactTypePicker = new Picker
			{
				ItemsSource = Enum.GetValues(typeof(BinaryContactType)).Cast<BinaryContactType>().ToList()
			};
			// Matches the bound Config value against the listed enum values and writes the picked
			// value back.
			contactTypePicker.SetBinding(Picker.SelectedItemProperty, new Binding("Config.BinaryContactType", BindingMode.TwoWay));

			var nominalVoltageLabel = new Label();
			nominalVoltageLabel.SetBinding(Label.TextProperty, new Binding("Config.NominalVoltage.FullDisplayText", BindingMode.OneWay));

			var layout = new VerticalStackLayout();
			layout.Children.Add(nameEntry);
			layout.Children.Add(contactTypePicker);
			layout.Children.Add(nominalVoltageLabel);
			return layout;
		});
	}
}
