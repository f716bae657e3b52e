/*
 * Builds, for the TestView page, a data template whose grid shows one fault setting. Each of the
 * items bound as VF and IF gets a name label plus amplitude and phase entries, followed by a thin
 * separator and a differential-phase row. Every control binds to a path on whatever binding
 * context the template is applied to. Styles and column layout come from GetResource, which checks
 * the page's resources first and then the application's.
 */
using System;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class TestView : ExecutionContentPage, ITestView 
    {
        private DataTemplate CreateV3I3FaultSettingTemplate()
        {
            // The factory runs each time the template is instantiated, so each bound item gets its
            // own grid and controls.
            return new DataTemplate(() =>
            {
                // Four auto-height rows hold VF, IF, the separator and the differential phase, in
                // that order.
                var grid = new Grid
                {
                    ColumnDefinitions = GetResource<ColumnDefinitionCollection>("InputModeColumns"),
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    RowSpacing = 5
                };

                var vfName = new Label { Style = GetResource<Style>("LabelNarrow"), AutomationId = "vfName" };
                vfName.SetBinding(Label.TextProperty, "VF.Name");
                grid.Add(vfName, 0, 0);

                var vfAmplitude = new OPickerQuantityEntry { AutomationId = "vfAmplitude" };
                vfAmplitude.SetBinding(OQuantityEntry.QuantityProperty, "VF.Amplitude");
                grid.Add(vfAmplitude, 1, 0);

                var vfPhase = new OPickerQuantityEntry { AutomationId = "vfPhase" };
                vfPhase.SetBinding(OQuantityEntry.QuantityProperty, "VF.Phase");
                // Phase entries go in column 3, leaving column 2 empty; column widths come from
                // "InputModeColumns".
                grid.Add(vfPhase, 3, 0);

                var ifName = new Label { Style = GetResource<Style>("LabelNarrow"), AutomationId = "ifName" };
                ifName.SetBinding(Label.TextProperty, "IF.Name");
                grid.Add(ifName, 0, 1);

                var ifAmplitude = new OPickerQuantityEntry { AutomationId = "ifAmplitude" };
                ifAmplitude.SetBinding(OQuantityEntry.QuantityProperty, "IF.Amplitude");
                grid.Add(ifAmplitude, 1, 1);

                var ifPhase = new OPickerQuantityEntry { AutomationId = "ifPhase" };
                ifPhase.SetBinding(OQuantityEntry.QuantityProperty, "IF.Phase");
                grid.Add(ifPhase, 3, 1);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    Margin = new Thickness(0, 5, 15, 5),
                    Color = OColors.Slate55
                };
                // The separator sits only in the phase column, in row 2, directly under the two
                // phase entries.
                grid.Add(separator, 3, 2);

                var diffPhaseName = new Label { Style = GetResource<Style>("LabelNarrow"), AutomationId = "diffPhaseName" };
                diffPhaseName.SetBinding(Label.TextProperty, "DiffPhaseName");
                grid.Add(diffPhaseName, 0, 3);
                // This row has no amplitude entry, so the label can span columns 0 and 1.
                Grid.SetColumnSpan(diffPhaseName, 2);

                var diffPhase = new OPickerQuantityEntry { AutomationId = "diffPhase" };
                diffPhase.SetBinding(OQuantityEntry.QuantityProperty, "DiffPhase");
                grid.Add(diffPhase, 3, 3);

                return grid;
            });
        }

        /// <summary>
        /// Page resources win over application resources that share a key. If neither has the key,
        /// the method returns default(T), which is null for Style. A found value of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        private T GetResource<T>(string key)
        {
            // When Application.Current is null, the ?. yields null, and null == true is false, so
            // the code falls through to default.
            if (Resources.TryGetValue(key, out var value)
                || Application.Current?.Resources.TryGetValue(key, out value) == true)
            {
                return (T)value;
            }

            return default;
        }
    }
}
