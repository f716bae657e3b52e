/*
 * Builds the list item template that shows an analog output ratio as two editable quantities
 * separated by a colon, bound to the item's Primary and Secondary values.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalogOutputsView : OContentPage, IAnalogOutputsView
    {
        private static DataTemplate CreateRatioSettingTemplate()
        {
            // The factory runs once per templated item, so each item gets its own grid and
            // entries, and both bindings resolve against that item's binding context.
            return new DataTemplate(() =>
            {
                // The two Star columns split the leftover width equally between the entries, while
                // the Auto middle column is only as wide as the separator.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    }
                };

                var primaryEntry = new OQuantityEntry
                {
                    AutomationId = "entry1"
                };
                // No column is set for this entry, so it stays in the default column 0.
                primaryEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding(nameof(IAnalogOutputRatioSetting.Primary)));
                grid.Children.Add(primaryEntry);

                var separator = new Label
                {
                    Text = ":",
                    WidthRequest = 15d,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0d, 0d, 5d, 0d)
                };
                Grid.SetColumn(separator, 1);
                grid.Children.Add(separator);

                var secondaryEntry = new OQuantityEntry
                {
                    AutomationId = "entry2"
                };
                // Column 2 puts the secondary value to the right of the separator.
                Grid.SetColumn(secondaryEntry, 2);
                secondaryEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding(nameof(IAnalogOutputRatioSetting.Secondary)));
                grid.Children.Add(secondaryEntry);

                return grid;
            });
        }
    }
}
