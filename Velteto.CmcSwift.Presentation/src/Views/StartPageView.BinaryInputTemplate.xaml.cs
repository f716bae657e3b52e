/*
 * Builds the row template for the start page's binary inputs. Each generated item becomes a
 * one-row grid of labels showing its index, name, contact type and nominal voltage. FindStyle
 * supplies the label styles, checking page resources before application resources.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using System.Waf.Applications;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;


namespace Velteto.CmcSwift.Presentation.Views;


public partial class StartPageView : OContentPage, IStartPageView
{
/// <summary>
/// The factory delegate runs once for each generated row, so each row gets its own labels, and the
/// bindings resolve against that row's BindingContext.
/// </summary>
private DataTemplate CreateBinaryInputTemplate()
{
    return new DataTemplate(() =>
    {
        // Only the name column is Star, so it takes the spare width while the other three columns
        // size to their text.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
            }
        };

        var indexLabel = new Label
        {
            LineBreakMode = LineBreakMode.NoWrap,
            Style = FindStyle("LabelNarrow"),
            AutomationId = "inputIndex",
        };
        indexLabel.SetBinding(Label.TextProperty, new Binding("Config.Index", stringFormat: "{0}"));
        // No column is set, so the index label stays in column 0.
        grid.Children.Add(indexLabel);

        var nameLabel = new Label
        {
            Margin = new Thickness(0, 0, 5, 0),
            Style = FindStyle("LabelNarrow"),
            AutomationId = "inputName",
            LineBreakMode = LineBreakMode.MiddleTruncation,
        };
        Grid.SetColumn(nameLabel, 1);
        // The colon prefix joins the name to the index, so index 3 with name Pump reads as 3:
        // Pump.
        nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: ": {0}"));
        nameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Name", converter: IsNotNullOrEmptyConverter.Instance));
        grid.Children.Add(nameLabel);

        var typeLabel = new Label
        {
            Style = FindStyle("LabelNarrow"),
            AutomationId = "binType",
            LineBreakMode = LineBreakMode.NoWrap,
        };
        Grid.SetColumn(typeLabel, 2);
        typeLabel.SetBinding(Label.TextProperty, new Binding("Config.BinaryContactType", converter: BinaryContactTypeConverter.Instance, stringFormat: "{0}"));
        grid.Children.Add(typeLabel);

        var voltageLabel = new Label
        {
            Style = FindStyle("LabelNarrow"),
            AutomationId = "binNomVoltage",
            MaxLines = 1,
            LineBreakMode = LineBreakMode.NoWrap,
            Margin = new Thickness(5, 0, 0, 0),
        };
        Grid.SetColumn(voltageLabel, 3);
        voltageLabel.SetBinding(Label.TextProperty, new Binding("Config.NominalVoltage.FullDisplayText"));
        var dryTrigger = new DataTrigger(typeof(Label))
        {
            Binding = new Binding("Config.BinaryContactType"),
            Value = "Dry",
        };
        // While the contact type matches Dry, the voltage label is hidden. When the type changes,
        // the trigger removes the setter and visibility returns.
        dryTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        voltageLabel.Triggers.Add(dryTrigger);
        grid.Children.Add(voltageLabel);

        return grid;
    });
}

private Style? FindStyle(string key)
{
    // Page resources are tried first, so a page style overrides an application style with the same
    // key.
    if (Resources.TryGetValue(key, out var value) && value is Style style)
    {
        return style;
    }
    if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue) && appValue is Style appStyle)
    {
        return appStyle;
    }
    // Returning null leaves the label with no explicit style instead of failing on a missing key.
    return null;
}
}
