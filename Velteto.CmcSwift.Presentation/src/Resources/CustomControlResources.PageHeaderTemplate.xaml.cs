/*
 * Builds in code the visual tree of a page header template: a two-row grid with an optional notch
 * strip on top and, below it, a back button and a centered single-line title. Every bound value
 * uses TemplateBinding, so the grid only works once it is used as a ControlTemplate for a control
 * that exposes IsNotchVisible, BackgroundColor, BackCommand, HasBackNavigation and Title. The
 * glyph, styles and TouchHeight are read through this dictionary's indexer, so those keys must
 * already be loaded when the method runs, or the lookup throws.
 */
using Velteto.CmcSwift.Presentation.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomControlResources : ResourceDictionary
    {
        private Grid CreatePageHeaderTemplateContent()
        {
            var root = new Grid
            {
                RowSpacing = 0d
            };
            // An Auto row lets the notch row collapse when the notch is hidden and grow to its
            // 20-unit height request when it is shown.
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Fixed header row height: 55 on Android, 60 on every other platform.
            root.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(Device.RuntimePlatform == Device.Android ? 55d : 60d)
            });

            var notch = new StackLayout
            {
                HeightRequest = 20d,
                Margin = new Thickness(0d),
                Padding = new Thickness(0d),
                Spacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            notch.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("IsNotchVisible"));
            notch.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("BackgroundColor"));
            root.Children.Add(notch);

            // On iOS, a 15-unit top padding pushes the content down inside the 60-unit row.
            var header = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Padding = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0d, 15d, 0d, 0d)
                    : new Thickness(0d)
            };
            // Places the header in row 1, below the notch row.
            Grid.SetRow(header, 1);
            header.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("BackgroundColor"));

            // The back button and the title share the header grid's single cell. The button is
            // aligned to Start and the title is centered, so they overlap only when the title is
            // wide.
            var backButton = new CustomButton
            {
                IconGlyph = (string)this["GlyphBack"],
                Style = (Style)this["CustomButton.WhiteIcon"],
                WidthRequest = 100d,
                Margin = new Thickness(5d, 0d, 0d, 0d),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                AutomationId = "NavigateBackGrid"
            };
            backButton.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("BackgroundColor"));
            backButton.SetBinding(CustomButton.CommandProperty, new TemplateBinding("BackCommand"));
            backButton.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("HasBackNavigation"));
            header.Children.Add(backButton);

            // MaxLines 1 with tail truncation keeps a long title on one line, ending in an
            // ellipsis. Phones use the LabelHeadline1 style and every other idiom uses
            // LabelPageTitle.
            var title = new Label
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = (double)this["TouchHeight"],
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(50d, 2d, 50d, 0d),
                AutomationId = "PageTitle",
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)(Device.Idiom == TargetIdiom.Phone
                    ? this["LabelHeadline1"]
                    : this["LabelPageTitle"])
            };
            title.SetBinding(Label.TextProperty, new TemplateBinding("Title"));
            header.Children.Add(title);

            root.Children.Add(header);
            return root;
        }
    }
}
