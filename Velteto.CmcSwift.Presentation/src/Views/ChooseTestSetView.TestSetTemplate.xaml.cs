/*
 * Builds the data template for one test-set card in the choose-test-set view. The card is a grid
 * of four columns and three rows, holding a full-card background, a header with model and device
 * options, the custom name, an online/offline status row, the serial number and a corner triangle.
 * Label texts bind to properties of each item's binding context. The background colour, status
 * icon, status text and triangle fill all follow the context's IsAvailable value, through pairs of
 * DataTriggers from CreateAvailabilityTrigger: one trigger for true and one for false.
 */
using Autofac;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class ChooseTestSetView : OContentPage, IChooseTestSetView
{
    #region Methods / EventHandlers

    /// <summary>
    /// The lambda passed to DataTemplate runs for each item the view realizes, so every card gets
    /// its own element tree and its own trigger instances.
    /// </summary>
    private static DataTemplate CreateTestSetTemplate()
    {
        return new DataTemplate(() =>
        {
            var testSetPanel = new Grid
            {
                AutomationId = "TestSetPanel",
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto))
            };

            // Background of the whole card
            var background = new VerticalStackLayout();
            // Spanning all four columns and all three rows covers the whole card. It is added
            // first, so elements added later are drawn over it.
            Grid.SetColumn(background, 0);
            Grid.SetColumnSpan(background, 4);
            Grid.SetRowSpan(background, 3);
            // These two triggers set opposite colours. If IsAvailable matches neither value, for
            // example with no binding context, no setter applies and the background keeps its
            // default.
            background.Triggers.Add(CreateAvailabilityTrigger(typeof(VerticalStackLayout), true, VisualElement.BackgroundColorProperty, OColors.VeltetoBlue));
            background.Triggers.Add(CreateAvailabilityTrigger(typeof(VerticalStackLayout), false, VisualElement.BackgroundColorProperty, OColors.Slate50));
            testSetPanel.Children.Add(background);

            // Model and device options
            var header = new Grid
            {
                Margin = new Thickness(14, 12, 8, 0),
                ColumnSpacing = 4,
                WidthRequest = 160,
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star))
            };
            // The header sits in row 0, column 1, the same column as the serial number below it.
            Grid.SetRow(header, 0);
            Grid.SetColumn(header, 1);

            var modelLabel = new Label
            {
                TextColor = Colors.White,
                AutomationId = "TestSetModel"
            };
            Grid.SetColumn(modelLabel, 0);
            // The model text is the TestSetType value passed through TestSetTypeConverter, not its
            // raw value.
            modelLabel.SetBinding(Label.TextProperty, new Binding(nameof(TestSet.TestSetType), converter: TestSetTypeConverter.Instance));
            header.Children.Add(modelLabel);

            // One line with tail truncation keeps long option text inside the header's 160-wide
            // limit. This label gets the star column, the width left after the auto-sized model
            // label.
            var deviceOptionsLabel = new Label
            {
                TextColor = Colors.White,
                AutomationId = "TestSetDeviceOptions",
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetColumn(deviceOptionsLabel, 1);
            deviceOptionsLabel.SetBinding(Label.TextProperty, new Binding(nameof(TestSet.DeviceOptions)));
            header.Children.Add(deviceOptionsLabel);

            testSetPanel.Children.Add(header);

            // Custom name
            var nameLabel = new Label
            {
                Margin = new Thickness(24, 4, 4, 1),
                TextColor = Colors.White,
                LineBreakMode = LineBreakMode.TailTruncation,
                AutomationId = "TestSetCustomName",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(nameLabel, 0);
            // Column 3 is the only star column, so the name gets whatever card width is left after
            // the auto columns. End alignment puts it at the bottom of row 0.
            Grid.SetColumn(nameLabel, 3);
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(TestSet.Name)));
            // With SetDynamicResource, the style is looked up by key "LabelSmall" and reapplied if
            // that resource changes.
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelSmall");
            testSetPanel.Children.Add(nameLabel);

            // Online / offline status
            var statusPanel = new HorizontalStackLayout
            {
                Margin = new Thickness(14, 6),
                Spacing = 8
            };
            // The status row spans columns 0 and 1, below the header and above the serial number.
            Grid.SetRow(statusPanel, 1);
            Grid.SetColumn(statusPanel, 0);
            Grid.SetColumnSpan(statusPanel, 2);

            var statusImage = new SvgImage
            {
                WidthRequest = 16,
                HeightRequest = 16,
                HorizontalOptions = LayoutOptions.Start
            };
            // Each state swaps the image source between two files: the online icon when available,
            // the offline icon otherwise.
            statusImage.Triggers.Add(CreateAvailabilityTrigger(typeof(SvgImage), true, SvgImage.SourceProperty, "cmcswift_online.svg"));
            statusImage.Triggers.Add(CreateAvailabilityTrigger(typeof(SvgImage), false, SvgImage.SourceProperty, "cmcswift_offline.svg"));
            statusPanel.Children.Add(statusImage);

            var statusLabel = new Label
            {
                TextColor = Colors.White,
                AutomationId = "TestSetStatusText"
            };
            statusLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelSmall");
            // The online and offline texts come from the localized resource strings, not from
            // fixed text.
            statusLabel.Triggers.Add(CreateAvailabilityTrigger(typeof(Label), true, Label.TextProperty, Properties.Resources.TestSetStatusOnline));
            statusLabel.Triggers.Add(CreateAvailabilityTrigger(typeof(Label), false, Label.TextProperty, Properties.Resources.TestSetStatusOffline));
            statusPanel.Children.Add(statusLabel);

            testSetPanel.Children.Add(statusPanel);

            // Serial number
            var serialNumberLabel = new Label
            {
                Margin = new Thickness(14, 2, 0, 8),
                TextColor = Colors.White,
                AutomationId = "TestSetSerialNo"
            };
            Grid.SetRow(serialNumberLabel, 2);
            Grid.SetColumn(serialNumberLabel, 1);
            serialNumberLabel.SetBinding(Label.TextProperty, new Binding(nameof(TestSet.SerialNumber)));
            serialNumberLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelSmall");
            testSetPanel.Children.Add(serialNumberLabel);

            // Corner triangle
            var triangle = new Polyline
            {
                WidthRequest = 30,
                HeightRequest = 30
            };
            // No row or column is set, so the triangle starts at row 0, column 0 and spans the
            // whole card. Its shape and placement within that area come from the
            // "Polyline.Triangle" style.
            Grid.SetColumnSpan(triangle, 4);
            Grid.SetRowSpan(triangle, 3);
            triangle.SetDynamicResource(VisualElement.StyleProperty, "Polyline.Triangle");
            triangle.Triggers.Add(CreateAvailabilityTrigger(typeof(Polyline), true, Shape.FillProperty, OColors.VeltetoRed));
            triangle.Triggers.Add(CreateAvailabilityTrigger(typeof(Polyline), false, Shape.FillProperty, OColors.Slate30));
            testSetPanel.Children.Add(triangle);

            return testSetPanel;
        });
    }

    /// <summary>
    /// Each call returns a new trigger bound to IsAvailable. The trigger applies value to property
    /// on an element of targetType while the binding matches isAvailable.
    /// </summary>
    private static DataTrigger CreateAvailabilityTrigger(Type targetType, bool isAvailable, BindableProperty property, object value)
    {
        var trigger = new DataTrigger(targetType)
        {
            Binding = new Binding("IsAvailable"),
            Value = isAvailable ? "True" : "False"
        };
        // There is one setter per trigger. When the condition stops matching, the property goes
        // back to the value it had without the trigger.
        trigger.Setters.Add(new Setter { Property = property, Value = value });
        return trigger;
    }

    #endregion
}
