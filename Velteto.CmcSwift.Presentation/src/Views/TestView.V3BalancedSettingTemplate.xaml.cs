/*
 * Builds in code the grid shown for a balanced setting: the first row pairs a label bound to
 * VllName with a quantity entry bound to Vll, and the second pairs a label bound to Vl1nName with
 * entries for V.Amplitude and V.Phase. The column layout and label style are looked up by key
 * through FindResource, which walks parentValues in order before falling back to the current
 * application's resources. parentValues should be filled before LoadDataTemplate runs, or only the
 * application resources are searched. The bindings carry only paths, so they resolve against the
 * binding context the returned grid receives.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView, System.Waf.Applications.IView, IExecutionAware
{
    private sealed partial class V3BalancedSettingTemplate
    {
        /// <summary>
        /// The elements whose resources come before the application's (the page).
        /// </summary>
        internal object[]? parentValues;

        internal object LoadDataTemplate()
        {
            var rootGrid = new Grid();
            // The cast throws InvalidCastException if the InputModeColumns resource is not a
            // ColumnDefinitionCollection, and the children below use column indexes 0, 1 and 3, so
            // it is expected to define at least four columns.
            rootGrid.ColumnDefinitions = (ColumnDefinitionCollection)FindResource("InputModeColumns");
            rootGrid.RowDefinitions = new RowDefinitionCollection(new[]
            {
                new RowDefinition(Microsoft.Maui.GridLength.Auto),
                new RowDefinition(Microsoft.Maui.GridLength.Auto)
            });
            rootGrid.RowSpacing = 5d;

            var vllNameLabel = new Label();
            Grid.SetRow(vllNameLabel, 0);
            Grid.SetColumn(vllNameLabel, 0);
            vllNameLabel.SetBinding(Label.TextProperty, new Binding("VllName"));
            vllNameLabel.Style = (Style)FindResource("LabelNarrow");
            vllNameLabel.AutomationId = "vllName";
            rootGrid.Children.Add(vllNameLabel);

            var vllEntry = new OPickerQuantityEntry();
            Grid.SetRow(vllEntry, 0);
            Grid.SetColumn(vllEntry, 1);
            vllEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("Vll"));
            vllEntry.AutomationId = "vllValue";
            rootGrid.Children.Add(vllEntry);

            var vNameLabel = new Label();
            Grid.SetRow(vNameLabel, 1);
            Grid.SetColumn(vNameLabel, 0);
            vNameLabel.SetBinding(Label.TextProperty, new Binding("Vl1nName"));
            vNameLabel.Style = (Style)FindResource("LabelNarrow");
            vNameLabel.AutomationId = "vName";
            rootGrid.Children.Add(vNameLabel);

            var vAmplitudeEntry = new OPickerQuantityEntry();
            Grid.SetRow(vAmplitudeEntry, 1);
            Grid.SetColumn(vAmplitudeEntry, 1);
            vAmplitudeEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("V.Amplitude"));
            vAmplitudeEntry.AutomationId = "vAmplitude";
            rootGrid.Children.Add(vAmplitudeEntry);

            var vPhaseEntry = new OPickerQuantityEntry();
            Grid.SetRow(vPhaseEntry, 1);
            // Column 2 of the second row is left empty, so the phase entry sits one column past
            // the amplitude entry.
            Grid.SetColumn(vPhaseEntry, 3);
            vPhaseEntry.SetBinding(OQuantityEntry.QuantityProperty, new Binding("V.Phase"));
            vPhaseEntry.AutomationId = "vPhase";
            rootGrid.Children.Add(vPhaseEntry);

            return rootGrid;
        }

        /// <summary>
        /// The first match wins, so earlier parents shadow later ones: if the page and the
        /// application both define LabelNarrow, the page's copy is returned.
        /// </summary>
        private object FindResource(string key)
        {
            if (parentValues != null)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                    {
                        return resource;
                    }
                    if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out var applicationResource))
                    {
                        return applicationResource;
                    }
                }
            }
            // This is reached when parentValues is null or empty or lacks the key, and a key found
            // nowhere throws an exception naming it when the template loads.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var currentResource))
            {
                return currentResource;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
