/*
 * Builds the CPOL2 polarity legend for the polarity check page in code. The result is a title
 * label above a blue grid with three columns, each holding an SVG icon over a centered caption.
 * CreatePolarityLegend lays out the grid and calls AddPolarityColumn once for each content column.
 * It then stacks the title and grid vertically under their own name scope.
 */
using System.Waf.Applications;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls;
using PresentationResources = Velteto.CmcSwift.Presentation.Properties.Resources;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView {

    private static View CreatePolarityLegend() {
        var title = new Label {
            Text = "CPOL2",
            TextColor = Colors.White,
            Padding = new Thickness(20.0, 14.0, 0.0, 0.0),
            FontAutoScalingEnabled = false
        };

        // Seven columns alternate fixed 10-unit gutters (0, 2, 4, 6) with three equal 3* content
        // columns (1, 3, 5). Row 0 is a fixed 90-unit band for icons, and row 1 takes the
        // remaining height for captions.
        var grid = new Grid {
            ColumnDefinitions = {
                new ColumnDefinition(new GridLength(10.0)),
                new ColumnDefinition(new GridLength(3.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(10.0)),
                new ColumnDefinition(new GridLength(3.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(10.0)),
                new ColumnDefinition(new GridLength(3.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(10.0))
            },
            Padding = new Thickness(0.0, 14.0),
            RowDefinitions = {
                new RowDefinition(new GridLength(90.0)),
                new RowDefinition(GridLength.Star)
            },
            BackgroundColor = OColors.FrenchBlue10
        };

        // Only the odd column indices are content columns, so passing an even index would place an
        // icon in a 10-unit gutter.
        AddPolarityColumn(grid, 1, "CPOL2_PositivePolarity.svg", PresentationResources.CpolPositivePolarity);
        AddPolarityColumn(grid, 3, "CPOL2_NegativePolarity.svg", PresentationResources.CpolNegativePolarity);
        AddPolarityColumn(grid, 5, "CPOL2_NoPolarity.svg", PresentationResources.CpolNoPolarity);

        var layout = new VerticalStackLayout();
        // Attaches a fresh name scope to the stack, so names registered inside the legend resolve
        // within it.
        NameScope.SetNameScope(layout, new NameScope());
        layout.Children.Add(title);
        layout.Children.Add(grid);
        return layout;
    }

    private static void AddPolarityColumn(Grid grid, int column, string imageSource, string text) {
        var image = new SvgImage();
        Grid.SetColumn(image, column);
        image.SetValue(SvgImage.SourceProperty, imageSource);
        grid.Children.Add(image);

        var label = new Label {
            Text = text,
            FontAutoScalingEnabled = false,
            TextColor = Colors.White
        };
        Grid.SetColumn(label, column);
        // Caption goes in row 1, below the icon, which stays in the default row 0.
        Grid.SetRow(label, 1);
        // Uses a dynamic resource, so the label picks up later changes to the "LabelNarrow" style.
        label.SetDynamicResource(VisualElement.StyleProperty, "LabelNarrow");
        label.HorizontalTextAlignment = TextAlignment.Center;
        grid.Children.Add(label);
    }
}
