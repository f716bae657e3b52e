/*
 * Builds the data template for analog output items on the start page. Each item is a button whose
 * content is a grid. The grid shows the signal name, the output groups and up to two ratio lines,
 * with a right-aligned icon and a coloured strip along the bottom. Triggers recolour the
 * background, the icon and the strip from the item's IsSelected and Signal.SignalType values.
 * Tapping runs the page view model's ShowSelectedOutputCommand with the item as the parameter.
 * Every binding reads the item except the command, which is read through the page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class StartPageView : OContentPage, IStartPageView
{
    /// <summary>
    /// The factory lambda runs for each item the template creates, so every item gets its own
    /// controls, bindings and triggers.
    /// </summary>
    private DataTemplate CreateAnalogOutputTemplate()
    {
        return new DataTemplate(() =>
        {
            // Rows 0–3 are auto-sized text rows for name, groups, ratio and N ratio. Row 4 is a
            // fixed 5-unit gap, and row 5 is a 3-unit row for the bottom strip.
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(5)),
                    new RowDefinition(new GridLength(3))
                },
                VerticalOptions = LayoutOptions.Start
            };

            // A selected item is tinted FrenchBlue100 when the signal type is "V" and
            // Pomegranate100 when it is "I". A selected item of any other type gets no background
            // from these three triggers.
            layout.Triggers.Add(new MultiTrigger(typeof(Grid))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsSelected"), Value = "True" },
                    new BindingCondition { Binding = new Binding("Signal.SignalType"), Value = "V" }
                },
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = OColors.FrenchBlue100 } }
            });
            layout.Triggers.Add(new MultiTrigger(typeof(Grid))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsSelected"), Value = "True" },
                    new BindingCondition { Binding = new Binding("Signal.SignalType"), Value = "I" }
                },
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = OColors.Pomegranate100 } }
            });
            // An unselected item is white whatever its signal type.
            layout.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsSelected"),
                Value = "False",
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White } }
            });

            var icon = new OIcon
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // The icon spans rows 0–4, covering the text rows and the gap but not the bottom strip
            // row.
            Grid.SetRowSpan(icon, 5);
            // The glyph is drawn from the CmcSwiftIcons font in FrenchBlue50. The trigger below
            // switches it to FrenchBlue30 while the item is selected.
            icon.SetValue(OIcon.GlyphProperty, "\uE907");
            icon.SetValue(OIcon.ColorProperty, OColors.FrenchBlue50);
            icon.SetValue(OIcon.FontFamilyProperty, "CmcSwiftIcons");
            icon.Triggers.Add(new DataTrigger(typeof(OIcon))
            {
                Binding = new Binding("IsSelected"),
                Value = "True",
                Setters = { new Setter { Property = OIcon.ColorProperty, Value = OColors.FrenchBlue30 } }
            });
            layout.Children.Add(icon);

            // The name label sets no row, so it sits in row 0.
            var nameLabel = new Label
            {
                Padding = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.Center,
                Style = FindStyle("LabelHeadline2"),
                AutomationId = "labelConfigName"
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("SignalName"));
            layout.Children.Add(nameLabel);

            var groupsLabel = new Label
            {
                Style = FindStyle("LabelNarrow"),
                Padding = new Thickness(10, 0, 10, 2),
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "labelGroupsName"
            };
            Grid.SetRow(groupsLabel, 1);
            // GroupsName is passed through the OutputWithNo resource string as its format.
            groupsLabel.SetBinding(Label.TextProperty, new Binding("GroupsName", stringFormat: Properties.Resources.OutputWithNo));
            layout.Children.Add(groupsLabel);

            var ratioLabel = new Label
            {
                Style = FindStyle("LabelNarrow"),
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = new Thickness(10, 0, 10, 0),
                AutomationId = "ratioLabelRatioToSec"
            };
            Grid.SetRow(ratioLabel, 2);
            // When ratios are disabled this label is hidden. A hidden child adds no height to its
            // Auto row, so the rows below move up.
            ratioLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Signal.IsRatioEnabled"));
            // The converter receives the ratio setting mode and the primary, secondary and ratio
            // display texts in this order, and builds the line from them.
            ratioLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = DisplayRatioMultiConverter.Instance,
                Bindings =
                {
                    new Binding("Signal.Ratio.SettingMode"),
                    new Binding("Signal.Ratio.Setting.Primary.FullDisplayText"),
                    new Binding("Signal.Ratio.Setting.Secondary.FullDisplayText"),
                    new Binding("Signal.Ratio.Setting.Ratio.FullDisplayText")
                }
            });
            layout.Children.Add(ratioLabel);

            var nRatioLabel = new Label
            {
                Style = FindStyle("LabelNarrow"),
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Padding = new Thickness(10, 0, 10, 5),
                AutomationId = "ratioNLabelPrimToSec"
            };
            Grid.SetRow(nRatioLabel, 3);
            // This line is shown only when ratios are enabled and NRatio is not null. If ratios
            // are enabled but NRatio is null, the label stays hidden.
            nRatioLabel.SetBinding(VisualElement.IsVisibleProperty, new MultiBinding
            {
                Converter = AllTrueMultiConverter.Instance,
                Bindings =
                {
                    new Binding("Signal.IsRatioEnabled"),
                    new Binding("Signal.NRatio", converter: IsNotNullConverter.Instance)
                }
            });
            // This uses the same converter as the ratio line, with "N: " as the parameter, and
            // reads the NRatio values in the same order.
            nRatioLabel.SetBinding(Label.TextProperty, new MultiBinding
            {
                Converter = DisplayRatioMultiConverter.Instance,
                ConverterParameter = "N: ",
                Bindings =
                {
                    new Binding("Signal.NRatio.SettingMode"),
                    new Binding("Signal.NRatio.Setting.Primary.FullDisplayText"),
                    new Binding("Signal.NRatio.Setting.Secondary.FullDisplayText"),
                    new Binding("Signal.NRatio.Setting.Ratio.FullDisplayText")
                }
            });
            layout.Children.Add(nRatioLabel);

            var bottomLine = new Grid
            {
                HeightRequest = 3,
                BackgroundColor = OColors.FrenchBlue50,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The strip is FrenchBlue50 by default. It turns Pomegranate50 when the signal type is
            // "I", whether or not the item is selected.
            Grid.SetRow(bottomLine, 5);
            bottomLine.Triggers.Add(new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Signal.SignalType"),
                Value = "I",
                Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = OColors.Pomegranate50 } }
            });
            layout.Children.Add(bottomLine);

            // Wrapping the grid in a button makes the whole item one tap target.
            var button = new OButton
            {
                AutomationId = "ButtonHighlightOutputs",
                BackgroundColor = Colors.Gray
            };
            // The source is the page itself, because the item's own binding context is the output
            // item and not the page view model that holds the command.
            button.SetBinding(OCommandView.CommandProperty, new Binding("BindingContext.ShowSelectedOutputCommand", source: this));
            // "." passes the whole item as the command parameter.
            button.SetBinding(OCommandView.CommandParameterProperty, new Binding("."));
            // The grid becomes the button's content, so the grid's triggers and bindings take the
            // same item as their binding context.
            button.SetValue(ContentView.ContentProperty, layout);
            return button;
        });
    }
}
