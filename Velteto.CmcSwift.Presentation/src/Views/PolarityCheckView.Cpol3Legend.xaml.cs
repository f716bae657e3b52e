/*
 * Builds the CPOL3 polarity legend for the polarity check page: a heading label above a grid that
 * pairs each polarity symbol with its caption. The grid holds three equal legend columns for
 * positive, negative and no polarity, with the symbol in the top row and the caption below. The
 * InCell helper sets each child's grid column and row inline, inside the collection initializer.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView
{
    /// <summary>
    /// Builds a new, independent view tree on every call and returns it typed as object.
    /// </summary>
    private object LoadDataTemplate()
    {
        // The grid has seven columns: zero-width absolute ones at even indexes and 3-star ones at
        // 1, 3 and 5. The three star columns therefore split the width into equal thirds, one per
        // legend entry. Row 0 is 32 units high for the symbols and row 1 is 60 units for the
        // captions.
        return new VerticalStackLayout
        {
            Children =
            {
                new Label
                {
                    // Padding is left 20, top 14, right 0, bottom 3. With auto scaling off, the
                    // text size ignores the system font scale.
                    Text = "CPOL3",
                    TextColor = Colors.White,
                    Padding = new Thickness(20, 14, 0, 3),
                    FontAutoScalingEnabled = false
                },
                new Grid
                {
                    ColumnDefinitions = 
                    {
                        new ColumnDefinition(new GridLength(0, GridUnitType.Absolute)),
                        new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(0, GridUnitType.Absolute)),
                        new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(0, GridUnitType.Absolute)),
                        new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(0, GridUnitType.Absolute)),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(new GridLength(32, GridUnitType.Absolute)),
                        new RowDefinition(new GridLength(60, GridUnitType.Absolute)),
                    },
                    Padding = new Thickness(30, 40),
                    BackgroundColor = Velteto.Maui.Controls.OColors.FrenchBlue10,
                    Children = 
                    { 
                        InCell(new SvgImage
                        {
                            Source = "CPOL3_PositivePolarity.svg"
                        }, 1), 
                        InCell(new Label
                        {
                            Text = Properties.Resources.CpolPositivePolarity,
                            FontAutoScalingEnabled = false,
                            TextColor = Colors.White,
                            Style = FindStyle("LabelNarrow"),
                            HorizontalTextAlignment = TextAlignment.Center,
                        }, 1, 1),

                        InCell(new SvgImage
                        {
                            Source = "CPOL3_NegativePolarity.svg"
                        }, 3),
                        InCell(new Label
                        {
                            Text = Properties.Resources.CpolNegativePolarity,
                            FontAutoScalingEnabled = false,
                            TextColor = Colors.White,
                            Style = FindStyle("LabelNarrow"),
                            HorizontalTextAlignment = TextAlignment.Center,
                        }, 3, 1),

                        InCell(new Label
                        {
                            Text = "-",
                            FontAutoScalingEnabled = false,
                            TextColor = Colors.White,
                            HorizontalOptions = LayoutOptions.Center
                        }, 5),
                        InCell(new Label
                        {
                            Text = Properties.Resources.CpolNoPolarity,
                            FontAutoScalingEnabled = false,
                            TextColor = Colors.White,
                            Style = FindStyle("LabelNarrow"),
                            HorizontalTextAlignment = TextAlignment.Center,
                        }, 5, 1),
                    }
                }
            }
        };
    }

    /// <summary>
    /// Returns the view it was given, so a placed child can sit directly in a Children initializer.
    /// The BindableObject constraint matches what the Grid attached-property setters accept.
    /// </summary>
    private static T InCell<T>(T view, int column, int row = 0) where T : BindableObject
    {
        Grid.SetColumn(view, column);
        // Row 0 is the attached property's default, so only captions placed with row 1 get an
        // explicit row. For example, InCell(label, 3, 1) sets column 3 and then row 1.
        if (row != 0)
        {
            Grid.SetRow(view, row);
        }
        return view;
    }
}
