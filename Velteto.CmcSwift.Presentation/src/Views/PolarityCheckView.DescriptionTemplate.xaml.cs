/*
 * Builds the description banner of the polarity check page in code: a fixed-height grid with a
 * device illustration on the left and a localized description label on the right. The label's
 * style comes from the page's resources, falling back to the application's resources.
 */
namespace Velteto.CmcSwift.Presentation.Views;
using System.Waf.Applications;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using OColors = Velteto.Maui.Controls.OColors;
using PresentationResources = Velteto.CmcSwift.Presentation.Properties.Resources;

public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView {
    private View CreateDescriptionTemplateContent()
    {
        // The Auto column fits the image, and the Star column gives the label the remaining width,
        // up to the 600 maximum.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
            },
            HeightRequest = 180d,
            MaximumWidthRequest = 600d,
            Margin = new Thickness(10d, 0d),
            BackgroundColor = OColors.FrenchBlue10,
        };

        var image = new SvgImage
        {
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(10d, 10d, 0d, 10d),
            MinimumWidthRequest = 180d,
        };
        image.SetValue(SvgImage.SourceProperty, "CPOL_Devices.svg");
        Grid.SetColumn(image, 0);
        grid.Children.Add(image);

        // Three lines with tail truncation keep long text inside the fixed 180 height.
        var label = new Label
        {
            Text = PresentationResources.CpolDescription,
            TextColor = Colors.White,
            Style = FindStyle("LabelNarrow"),
            FontAutoScalingEnabled = false,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            HorizontalTextAlignment = TextAlignment.Start,
            MaxLines = 3,
            LineBreakMode = LineBreakMode.TailTruncation,
        };
        Grid.SetColumn(label, 1);
        grid.Children.Add(label);

        return grid;
    }

    private Style FindStyle(string key)
    {
        // A key in the page's resources wins over the same key in the application's resources; a
        // value that is not a Style gives null.
        if (Resources.TryGetValue(key, out var value) || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            return value as Style;
        }
        return null;
    }
}
