/*
 * Builds, in code, the grid that a data template shows for one fault item: a name label plus
 * amplitude and phase quantity entries, each bound to a member of the item's IF object. Column
 * layout and label style come from application-wide resources looked up by key.
 */
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView, System.Waf.Applications.IView, IExecutionAware
{
    private sealed partial class I3FaultTemplate
    {
        #region Methods

        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                ColumnDefinitions = (ColumnDefinitionCollection)FindResource("InputModeColumns"),
                RowSpacing = 5d
            };

            var nameLabel = new Label();
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, new Binding("IF.Name"));
            nameLabel.Style = (Style)FindResource("LabelNarrow");
            nameLabel.AutomationId = "ifName";
            grid.Children.Add(nameLabel);

            var amplitudeEntry = new OPickerQuantityEntry();
            Grid.SetColumn(amplitudeEntry, 1);
            // OneWay means the entry shows IF.Amplitude, but edits made in it are not written back
            // through this binding.
            amplitudeEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("IF.Amplitude", BindingMode.OneWay));
            amplitudeEntry.AutomationId = "ifAmplitude";
            grid.Children.Add(amplitudeEntry);

            var phaseEntry = new OPickerQuantityEntry();
            // Column 2 stays empty here, so the phase entry sits one column past the amplitude
            // entry.
            Grid.SetColumn(phaseEntry, 3);
            phaseEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("IF.Phase", BindingMode.OneWay));
            phaseEntry.AutomationId = "ifPhase";
            grid.Children.Add(phaseEntry);

            return grid;
        }

        private static object FindResource(string key)
        {
            // Yields null when there is no current application, no resources or no such key, so
            // the casts above get null instead of throwing.
            var resources = Application.Current?.Resources;
            if (resources != null && resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }

        #endregion
    }
}
