/*
 * Builds in code the visual tree for one analog output entry of AnalogOutputsView, returned by
 * LoadDataTemplate for use as a data template. Element bindings resolve against the item, while
 * every command binds to the BindingContext of `root` and receives the item itself as its
 * parameter. Styles and template selectors are fetched through FindResource, which searches
 * `root`'s resources before the application's. The result is a tappable header whose colors follow
 * IsSelected and IsVoltage, above a body whose ratio, separator and neutral sections appear or
 * hide as Signal.IsRatioEnabled, Signal.NRatio and the neutral settings change.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class AnalogOutputsView : OContentPage, IAnalogOutputsView, System.Waf.Applications.IView
{
    private sealed partial class AnalogOutputTemplate
    {
        /// <summary>
        /// Returns a new, unshared tree on each call, so every item gets its own controls and
        /// bindings. The outer stack holds exactly two children in order: the header button, then
        /// the bordered body.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var analogOutput = new VerticalStackLayout
            {
                Margin = new Thickness(0, 0, 0, 10),
                AutomationId = "SignalOutputPanel"
            };

            var headerButton = new OButton();
            // The command path starts at BindingContext because the source is `root`, not the
            // item; the parameter binding "." passes the item, so the command knows which output
            // was tapped.
            headerButton.SetBinding(OCommandView.CommandProperty, new Binding("BindingContext.IndicateOutputCommand", source: root));
            headerButton.SetBinding(OCommandView.CommandParameterProperty, new Binding("."));
            headerButton.BackgroundColor = OColors.Slate80;
            // The cast throws if the resource under this key is not a Style; FindResource throws
            // if the key is missing everywhere.
            headerButton.Style = (Style)FindResource("OButton.LargeBlue");
            headerButton.AutomationId = "ButtonSignalHeader";

            // Row 0 (47 high) holds the name line and row 1 (3 high) is a colored strip; 47
            // matches the HeightRequest of headerGrid so the two rows fill the panel exactly.
            var headerPanel = new Grid
            {
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(new GridLength(47)),
                    new RowDefinition(new GridLength(3))),
                BackgroundColor = OColors.Slate90
            };
            // While IsSelected matches "True", the setter swaps the fixed Slate90 background for a
            // binding; when it stops matching, Slate90 comes back.
            var headerSelectedTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            headerSelectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new Binding("IsVoltage", BindingMode.OneTime, AnalogOutputSignalColorConverter.Instance, "HeaderBackground")
            });
            headerPanel.Triggers.Add(headerSelectedTrigger);

            // Columns are signal name (Auto), group name (Star) and icon (Auto), so the middle
            // label takes whatever width the other two leave.
            var headerGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)),
                BackgroundColor = Colors.Transparent,
                Margin = new Thickness(10, 0),
                HeightRequest = 47,
                ColumnSpacing = 5
            };

            // Tail truncation keeps the start of the signal name visible when space runs out.
            var configNameLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "labelConfigName"
            };
            configNameLabel.SetBinding(Label.TextProperty, new Binding("SignalName"));
            headerGrid.Children.Add(configNameLabel);

            var outputNameLabel = new Label();
            Grid.SetColumn(outputNameLabel, 1);
            // The group name is shown through the format string from Properties.Resources;
            // HeadTruncation trims the start instead, keeping the end of the formatted text
            // visible.
            outputNameLabel.SetBinding(Label.TextProperty, new Binding("GroupsName", stringFormat: Properties.Resources.OutputWithSeparatorAndNo));
            outputNameLabel.Style = (Style)FindResource("LabelNarrow");
            outputNameLabel.LineBreakMode = LineBreakMode.HeadTruncation;
            outputNameLabel.AutomationId = "labelOutputName";
            headerGrid.Children.Add(outputNameLabel);

            var selectedIcon = new OIcon();
            Grid.SetColumn(selectedIcon, 2);
            // The glyph comes from the CmcSwiftIcons font set below; its color is FrenchBlue50 by
            // default and FrenchBlue30 while IsSelected matches "True".
            selectedIcon.SetValue(OIcon.GlyphProperty, "\uE907");
            selectedIcon.SetValue(OIcon.ColorProperty, OColors.FrenchBlue50);
            selectedIcon.SetValue(OIcon.FontFamilyProperty, "CmcSwiftIcons");
            var iconSelectedTrigger = new DataTrigger(typeof(OIcon))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            iconSelectedTrigger.Setters.Add(new Setter
            {
                Property = OIcon.ColorProperty,
                Value = OColors.FrenchBlue30
            });
            selectedIcon.Triggers.Add(iconSelectedTrigger);
            headerGrid.Children.Add(selectedIcon);
            headerPanel.Children.Add(headerGrid);

            var headerBorder = new Grid();
            Grid.SetRow(headerBorder, 1);
            // Same OneTime IsVoltage converter as the header background, but with the
            // "HeaderBorder" parameter, giving the 3-high strip its own color.
            headerBorder.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsVoltage", BindingMode.OneTime, AnalogOutputSignalColorConverter.Instance, "HeaderBorder"));
            headerPanel.Children.Add(headerBorder);

            // The whole two-row panel becomes the button's content, so a tap anywhere on the
            // header runs IndicateOutputCommand.
            headerButton.SetValue(ContentView.ContentProperty, headerPanel);
            analogOutput.Children.Add(headerButton);

            // The frame's Slate90 shows through the body's 1-unit margin on left, right and
            // bottom, drawing a thin border; the top has no margin, so the body meets the header
            // strip directly.
            var bodyFrame = new Grid { BackgroundColor = OColors.Slate90 };
            var bodyPanel = new VerticalStackLayout
            {
                BackgroundColor = Colors.White,
                Margin = new Thickness(1, 0, 1, 1),
                Padding = new Thickness(10, 5, 0, 5)
            };

            var ratioHeader = new Grid { Margin = new Thickness(0, 0, 10, 0) };
            var ratioSwitchLayout = new HorizontalStackLayout { Spacing = 5 };
            var ratioSwitch = new OSwitch { AutomationId = "ratioSwitch" };
            // The ratio switch, the ratio mode button and the ratio panel all bind to
            // Signal.IsRatioEnabled, so turning the switch shows or hides that section together.
            ratioSwitch.SetBinding(OSwitch.IsToggledProperty, new Binding("Signal.IsRatioEnabled"));
            ratioSwitchLayout.Children.Add(ratioSwitch);
            var trafoTypeLabel = new Label();
            trafoTypeLabel.SetBinding(Label.TextProperty, new Binding("IsVoltage", BindingMode.OneTime, AnalogOutputSignalTextConverter.Instance, "TrafoType"));
            ratioSwitchLayout.Children.Add(trafoTypeLabel);
            ratioHeader.Children.Add(ratioSwitchLayout);

            // HorizontalOptions End keeps this link at the right edge of ratioHeader, drawn over
            // the left-aligned switch and label in the same cell.
            var ratioModeButton = new OFontImageButton();
            ratioModeButton.SetValue(OFontImageButton.TextProperty, Properties.Resources.RatioMode);
            ratioModeButton.SetBinding(OCommandView.CommandProperty, new Binding("BindingContext.SelectRatioCommand", source: root));
            ratioModeButton.SetBinding(OCommandView.CommandParameterProperty, new Binding("."));
            ratioModeButton.Style = (Style)FindResource("OFontImageButton.Link");
            ratioModeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Signal.IsRatioEnabled"));
            ratioModeButton.HorizontalOptions = LayoutOptions.End;
            ratioModeButton.VerticalOptions = LayoutOptions.Center;
            ratioModeButton.AutomationId = "ChangeRatioMode";
            ratioHeader.Children.Add(ratioModeButton);
            bodyPanel.Children.Add(ratioHeader);

            var ratioPanel = new VerticalStackLayout
            {
                Margin = new Thickness(0, 0, 5, 10),
                AutomationId = "ratioPanel"
            };
            ratioPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Signal.IsRatioEnabled"));
            // ItemsSource takes an enumerable, while Setting is a single value; it passes through
            // ToListOfOne, and the selector then picks the template for the resulting item.
            ratioPanel.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Signal.Ratio.Setting", converter: ToListOfOne.Instance));
            BindableLayout.SetItemTemplateSelector(ratioPanel, (DataTemplateSelector)FindResource("AnalogOutputRatioTemplateSelector"));
            bodyPanel.Children.Add(ratioPanel);

            // Hidden by default; the MultiTrigger shows it only while both conditions hold, so
            // with ratio enabled but NRatio null it stays hidden.
            var separator = new Grid
            {
                HeightRequest = 1,
                BackgroundColor = OColors.Slate90,
                Margin = new Thickness(0, 10, 10, 0),
                IsVisible = false
            };
            var separatorTrigger = new MultiTrigger(typeof(Grid));
            separatorTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Signal.IsRatioEnabled"),
                Value = "True"
            });
            separatorTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Signal.NRatio", converter: IsNotNullConverter.Instance),
                Value = "True"
            });
            separatorTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            separator.Triggers.Add(separatorTrigger);
            bodyPanel.Children.Add(separator);

            var neutralGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)),
                ColumnSpacing = 15
            };
            // The count passes through CompareConverter.Greater to decide visibility;
            // FallbackValue "false" hides the row when the path cannot be resolved, for example
            // when AvailableNeutralConfigs is null.
            neutralGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AvailableNeutralConfigs.Count", converter: CompareConverter.Greater) { FallbackValue = "false" });

            var neutralSwitchLayout = new HorizontalStackLayout { Spacing = 5 };
            var nTrafoSwitch = new OSwitch { AutomationId = "nTrafoSwitch" };
            nTrafoSwitch.SetBinding(OSwitch.IsToggledProperty, new Binding("IsNeutralEnabled"));
            // Every property change on this switch, not only IsToggled, is delivered to the
            // handler on `root`; each built template subscribes its own switch.
            nTrafoSwitch.PropertyChanged += root.NTrafoSwitchPropertyChanged;
            neutralSwitchLayout.Children.Add(nTrafoSwitch);
            var signalAutoLabel = new Label();
            signalAutoLabel.SetBinding(Label.TextProperty, new Binding("IsVoltage", BindingMode.OneTime, AnalogOutputSignalTextConverter.Instance, "SignalAuto"));
            neutralSwitchLayout.Children.Add(signalAutoLabel);
            neutralGrid.Children.Add(neutralSwitchLayout);

            var neutralOptionsPicker = new OPicker();
            Grid.SetColumn(neutralOptionsPicker, 1);
            neutralOptionsPicker.SetBinding(OPicker.ItemsSourceProperty, new Binding("AvailableNeutralConfigs"));
            neutralOptionsPicker.SetBinding(OPicker.SelectedItemProperty, new Binding("SelectedNeutralConfig"));
            // NeutralConfigToDisplay turns each entry of AvailableNeutralConfigs into the text the
            // picker shows, while SelectedItem still holds the entry itself.
            neutralOptionsPicker.SetValue(OPicker.DisplayItemConverterProperty, NeutralConfigToDisplay);
            neutralOptionsPicker.SetValue(OPicker.TitleProperty, Properties.Resources.ChooseOutput);
            // The picker appears only while IsNeutralEnabled is true, so with the switch off the
            // grid shows just the switch and its label.
            neutralOptionsPicker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNeutralEnabled", BindingMode.OneWay));
            neutralOptionsPicker.Style = (Style)FindResource("OPicker.Transparent");
            neutralOptionsPicker.HorizontalOptions = LayoutOptions.End;
            neutralOptionsPicker.Margin = new Thickness(0, 0, 10, 0);
            neutralOptionsPicker.AutomationId = "SelectFlexibleNeutral";
            neutralGrid.Children.Add(neutralOptionsPicker);
            bodyPanel.Children.Add(neutralGrid);

            // Uses the same two conditions as the separator, so the separator and this neutral
            // ratio section show and hide together; IsEnabled also follows NRatio being non-null.
            var nRatioLayout = new VerticalStackLayout { IsVisible = false };
            nRatioLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("Signal.NRatio", converter: IsNotNullConverter.Instance));
            var nRatioTrigger = new MultiTrigger(typeof(VerticalStackLayout));
            nRatioTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Signal.IsRatioEnabled"),
                Value = "True"
            });
            nRatioTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Signal.NRatio", converter: IsNotNullConverter.Instance),
                Value = "True"
            });
            nRatioTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = true
            });
            nRatioLayout.Triggers.Add(nRatioTrigger);

            var nRatioHeader = new Grid { Margin = new Thickness(0, 0, 10, 0) };
            var nTrafoTypeLabel = new Label { VerticalOptions = LayoutOptions.Center };
            nTrafoTypeLabel.SetBinding(Label.TextProperty, new Binding("IsVoltage", BindingMode.OneTime, AnalogOutputSignalTextConverter.Instance, "NTrafoType"));
            nRatioHeader.Children.Add(nTrafoTypeLabel);

            var neutralRatioModeButton = new OFontImageButton();
            neutralRatioModeButton.SetValue(OFontImageButton.TextProperty, Properties.Resources.RatioMode);
            // Mirrors the phase ratio button but runs SelectNRatioCommand, again with the item as
            // parameter.
            neutralRatioModeButton.SetBinding(OCommandView.CommandProperty, new Binding("BindingContext.SelectNRatioCommand", source: root));
            neutralRatioModeButton.SetBinding(OCommandView.CommandParameterProperty, new Binding("."));
            neutralRatioModeButton.Style = (Style)FindResource("OFontImageButton.Link");
            neutralRatioModeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Signal.IsRatioEnabled"));
            neutralRatioModeButton.HorizontalOptions = LayoutOptions.End;
            neutralRatioModeButton.VerticalOptions = LayoutOptions.Center;
            neutralRatioModeButton.AutomationId = "ChangeNVoltageRatioMode";
            nRatioHeader.Children.Add(neutralRatioModeButton);
            nRatioLayout.Children.Add(nRatioHeader);

            var nRatioPanel = new VerticalStackLayout
            {
                Margin = new Thickness(0, 0, 5, 10),
                AutomationId = "nRatioPanel2"
            };
            // Same single-item pattern as ratioPanel, fed from Signal.NRatio.Setting and sharing
            // the same template selector.
            nRatioPanel.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Signal.NRatio.Setting", converter: ToListOfOne.Instance));
            BindableLayout.SetItemTemplateSelector(nRatioPanel, (DataTemplateSelector)FindResource("AnalogOutputRatioTemplateSelector"));
            nRatioLayout.Children.Add(nRatioPanel);
            bodyPanel.Children.Add(nRatioLayout);

            bodyFrame.Children.Add(bodyPanel);
            analogOutput.Children.Add(bodyFrame);
            return analogOutput;
        }

        /// <summary>
        /// Looks in `root`'s resources first, so a page-level entry overrides an application-level
        /// one with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Falls back to the application dictionary; Application.Current is assumed to exist,
            // and the indexer throws if the key is missing there as well.
            return Application.Current!.Resources[key];
        }
    }
}
