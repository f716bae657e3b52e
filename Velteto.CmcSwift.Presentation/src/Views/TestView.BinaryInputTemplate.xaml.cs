/*
 * Builds, in code, the data template for one row of a binary input list. Each row has a name area
 * with the signal index and optional name, a status dot whose visibility and fill follow the
 * connection and closed state, a checkbox bound to the signal's switch-off trigger, and a bottom
 * separator. Row controls bind to an item exposing Signal, while connection and execution state
 * come through bindings whose source is testPage, read from its BindingContext's TestSetService.
 * Styles come from FindStyle, which tries the page's resources before the application's.
 */
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.CmcSwift.Presentation.TriggerAction;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Velteto.Maui.Controls.Converters;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.CmcSwift.Presentation.TriggerAction;
using Microsoft.Maui.Controls.Shapes;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    private void GridChanged(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// The factory lambda runs for each row created, so every row gets its own controls and
    /// triggers; only styles and converter instances are shared between rows.
    /// </summary>
    private DataTemplate CreateBinaryInputTemplate()
    {
        return new DataTemplate(() =>
        {
            // Star width for the name, then two fixed 44-unit columns for the status dot and the
            // checkbox; with a row height of 44 those two cells are square.
            var row = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(44)),
                    new ColumnDefinition(new GridLength(44)),
                },
                HeightRequest = 44,
                ColumnSpacing = 8,
            };

            // The Auto column sizes to the index text, and the name takes the rest of the width.
            var nameGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                },
            };
            Grid.SetColumn(nameGrid, 0);

            var indexLabel = new Label
            {
                Style = FindStyle("LabelNarrow"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0),
                AutomationId = "outputIndex",
            };
            Grid.SetColumn(indexLabel, 0);
            indexLabel.SetBinding(Label.TextProperty, "Signal.Config.Index");
            nameGrid.Children.Add(indexLabel);

            var nameLabel = new Label
            {
                Style = FindStyle("LabelNarrow"),
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "outputName",
                LineBreakMode = LineBreakMode.MiddleTruncation,
            };
            Grid.SetColumn(nameLabel, 1);
            // With index 3 and name "Start", the two labels read "3: Start".
            nameLabel.SetBinding(Label.TextProperty, "Signal.Name", stringFormat: ": {0}");
            // Hides the label when the name is null or empty, so only the index shows and no lone
            // ": " appears.
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, "Signal.Name", converter: IsNotNullOrEmptyConverter.Instance);
            nameGrid.Children.Add(nameLabel);

            row.Children.Add(nameGrid);

            // Starts hidden; only the connected trigger below makes it visible.
            var statusEllipse = new Ellipse
            {
                Fill = OColors.Coal25,
                IsVisible = false,
                HeightRequest = 16,
                WidthRequest = 16,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 10, 0),
                AutomationId = "inputStatusImage",
            };
            Grid.SetColumn(statusEllipse, 1);

            // The binding resolves against testPage instead of the row item, reaching the page's
            // TestSetService; while the value matches, the setter shows the dot, and when it stops
            // matching IsVisible goes back to false.
            var connectedTrigger = new DataTrigger(typeof(Ellipse))
            {
                Binding = new Binding("BindingContext.TestSetService.IsConnected", source: testPage),
                Value = "true",
            };
            connectedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            statusEllipse.Triggers.Add(connectedTrigger);

            // This trigger and the next one cover both values of Signal.IsClosed: closed gives
            // Coal25, open gives Coal70, and entering either state runs a PulsingTriggerAction, so
            // each change of state runs the action once.
            var closedTrigger = new DataTrigger(typeof(Ellipse))
            {
                Binding = new Binding("Signal.IsClosed"),
                Value = "True",
            };
            closedTrigger.EnterActions.Add(new PulsingTriggerAction());
            closedTrigger.Setters.Add(new Setter { Property = Shape.FillProperty, Value = OColors.Coal25 });
            statusEllipse.Triggers.Add(closedTrigger);

            var openTrigger = new DataTrigger(typeof(Ellipse))
            {
                Binding = new Binding("Signal.IsClosed"),
                Value = "False",
            };
            openTrigger.EnterActions.Add(new PulsingTriggerAction());
            openTrigger.Setters.Add(new Setter { Property = Shape.FillProperty, Value = OColors.Coal70 });
            statusEllipse.Triggers.Add(openTrigger);

            row.Children.Add(statusEllipse);

            var triggerCheckBox = new OCheckBox
            {
                AutomationId = "checkBoxTrigger",
            };
            Grid.SetColumn(triggerCheckBox, 2);
            triggerCheckBox.SetBinding(OCheckBox.IsCheckedProperty, "Signal.SwitchOffTrigger");
            // The checkbox can be edited only while nothing is executing, because
            // InvertBoolConverter maps IsExecuting true to IsEnabled false.
            triggerCheckBox.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("BindingContext.TestSetService.IsExecuting", converter: InvertBoolConverter.Instance, source: testPage));
            row.Children.Add(triggerCheckBox);

            var separator = new BoxView
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                Color = OColors.Slate90,
            };
            // Anchored to the bottom edge by VerticalOptions.End and spanning the columns, so it
            // draws a line under the whole row.
            Grid.SetColumnSpan(separator, 4);
            row.Children.Add(separator);

            return row;
        });
    }

    /// <summary>
    /// Looks in the page's own Resources first and falls back to the application's only on a miss;
    /// with no current application or no match, returns null.
    /// </summary>
    private Style? FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value) || (Application.Current?.Resources.TryGetValue(key, out value) ?? false))
        {
            // A resource under the key that is not a Style also gives null.
            return value as Style;
        }
        return null;
    }
}
