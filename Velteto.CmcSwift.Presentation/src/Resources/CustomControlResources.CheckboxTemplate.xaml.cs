/*
 * Builds a checkbox's visual tree in code: a horizontal layout holding a two-column grid, with
 * three stacked font-glyph images in the first column and a label in the second. Size, command,
 * colour, checked state and text come from template bindings to the templated control's
 * WidthRequest, ReleasedCommand, CustomCheckboxColor, IsChecked and Text. Glyphs, font family,
 * text colour and a converter come from static resources, resolved through a service provider
 * whose target chain runs from the element being set outward to parentValues. Names are registered
 * in the scope before any lookup, because every lookup receives that scope.
 */
using System.Reflection;
using Velteto.CmcSwift.Presentation.GestureRecognizers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Velteto.CmcSwift.Presentation.Resources {
    public partial class CustomControlResources {
        private sealed partial class dg {
            /// <summary>
            /// Each call creates a new, separate tree and returns its outer layout as the template
            /// content.
            /// </summary>
            internal object LoadDataTemplate() {
                var rootStackLayout = new GestureRecognizerLayout();
                var rootGrid = new Grid();
                var checkBoxColumn = new ColumnDefinition();
                var rightTextColumn = new ColumnDefinition();
                var iconRect = new Image();
                var iconRectSource = new FontImageSource();
                var iconRectFilled = new Image();
                var iconRectFilledSource = new FontImageSource();
                var icon = new Image();
                var iconSource = new FontImageSource();
                var text = new Label();
                var releasedGestureRecognizer = new ReleasedGestureRecognizer();

                // The scope is attached to the outer layout, so the names registered here resolve
                // within this tree only.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(rootStackLayout, nameScope);
                RegisterElement(nameScope, "rootGrid", rootGrid);
                // A ColumnDefinition is not an Element, so it is registered directly and gets no
                // StyleId; rightTextColumn is not registered at all.
                nameScope.RegisterName("checkBoxColumn", checkBoxColumn);
                RegisterElement(nameScope, "iconRect", iconRect);
                RegisterElement(nameScope, "iconRectFilled", iconRectFilled);
                RegisterElement(nameScope, "icon", icon);
                RegisterElement(nameScope, "text", text);

                rootStackLayout.Orientation = StackOrientation.Horizontal;
                rootStackLayout.Spacing = 0D;
                rootStackLayout.BackgroundColor = Color.Transparent;
                rootStackLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
                rootStackLayout.SetBinding(VisualElement.WidthRequestProperty, CreateTemplateBinding("WidthRequest"));

                // The recognizer sits on the outer layout rather than on an icon, and it runs the
                // templated control's ReleasedCommand.
                releasedGestureRecognizer.SetBinding(GestureRecognizerCore.CommandProperty, CreateTemplateBinding("ReleasedCommand"));
                rootStackLayout.GestureRecognizers.Add(releasedGestureRecognizer);

                rootGrid.BackgroundColor = Color.Transparent;
                rootGrid.HorizontalOptions = LayoutOptions.CenterAndExpand;
                rootGrid.HeightRequest = 50D;
                rootGrid.ColumnSpacing = 0D;
                rootGrid.RowSpacing = 0D;
                rootGrid.Padding = new Thickness(0);
                rootGrid.Margin = new Thickness(0);

                // The fixed 22-unit column matches the 22x22 glyph images, and the star column
                // gives the label all remaining width.
                checkBoxColumn.Width = new GridLength(22);
                rootGrid.ColumnDefinitions.Add(checkBoxColumn);
                rightTextColumn.Width = GridLength.Star;
                rootGrid.ColumnDefinitions.Add(rightTextColumn);

                // No column is set, so this image and the next two sit in column 0. The outline
                // has no visibility binding and so shows in both states.
                iconRect.VerticalOptions = LayoutOptions.Center;
                iconRect.HorizontalOptions = LayoutOptions.Center;
                iconRect.Margin = new Thickness(0);
                iconRect.WidthRequest = 22D;
                iconRect.HeightRequest = 22D;
                // Targets are passed from the innermost object outward: source, image, grid, then
                // outer layout.
                iconRectSource.Glyph = (string)ProvideStaticResource("GlyphRect", nameScope, FontImageSource.GlyphProperty, iconRectSource, iconRect, rootGrid, rootStackLayout);
                iconRectSource.FontFamily = (string)ProvideStaticResource("VeltetoIconFont", nameScope, FontImageSource.FontFamilyProperty, iconRectSource, iconRect, rootGrid, rootStackLayout);
                iconRectSource.SetBinding(FontImageSource.ColorProperty, CreateTemplateBinding("CustomCheckboxColor"));
                iconRect.Source = iconRectSource;
                rootGrid.Children.Add(iconRect);

                iconRectFilled.VerticalOptions = LayoutOptions.Center;
                iconRectFilled.HorizontalOptions = LayoutOptions.Center;
                iconRectFilled.Margin = new Thickness(0);
                // The filled square shows only while IsChecked is true and is drawn over the
                // outline because it is added later; both take the same bound colour.
                iconRectFilled.SetBinding(VisualElement.IsVisibleProperty, CreateTemplateBinding("IsChecked"));
                iconRectFilled.WidthRequest = 22D;
                iconRectFilled.HeightRequest = 22D;
                iconRectFilledSource.Glyph = (string)ProvideStaticResource("GlyphRectFilled", nameScope, FontImageSource.GlyphProperty, iconRectFilledSource, iconRectFilled, rootGrid, rootStackLayout);
                iconRectFilledSource.FontFamily = (string)ProvideStaticResource("VeltetoIconFont", nameScope, FontImageSource.FontFamilyProperty, iconRectFilledSource, iconRectFilled, rootGrid, rootStackLayout);
                iconRectFilledSource.SetBinding(FontImageSource.ColorProperty, CreateTemplateBinding("CustomCheckboxColor"));
                iconRectFilled.Source = iconRectFilledSource;
                rootGrid.Children.Add(iconRectFilled);

                icon.VerticalOptions = LayoutOptions.Center;
                icon.HorizontalOptions = LayoutOptions.Center;
                icon.Margin = new Thickness(0);
                // The 18x18 white tick shares the IsChecked binding and is drawn last, on top of
                // the filled square. Checked therefore reads as a coloured filled square with a
                // white tick, and unchecked as the outline alone.
                icon.SetBinding(VisualElement.IsVisibleProperty, CreateTemplateBinding("IsChecked"));
                icon.WidthRequest = 18D;
                icon.HeightRequest = 18D;
                iconSource.Glyph = (string)ProvideStaticResource("GlyphChecked", nameScope, FontImageSource.GlyphProperty, iconSource, icon, rootGrid, rootStackLayout);
                iconSource.FontFamily = (string)ProvideStaticResource("VeltetoIconFont", nameScope, FontImageSource.FontFamilyProperty, iconSource, icon, rootGrid, rootStackLayout);
                iconSource.Color = Color.White;
                icon.Source = iconSource;
                rootGrid.Children.Add(icon);

                // The label goes in column 1, with a 10-unit gap from the icons.
                Grid.SetColumn(text, 1);
                text.Margin = new Thickness(10, 0, 0, 0);
                text.TextColor = (Color)ProvideStaticResource("Color.Slate20", nameScope, Label.TextColorProperty, text, rootGrid, rootStackLayout);
                text.LineBreakMode = LineBreakMode.WordWrap;
                text.VerticalTextAlignment = TextAlignment.Center;
                text.HorizontalTextAlignment = TextAlignment.Start;
                text.VerticalOptions = LayoutOptions.Center;
                text.HorizontalOptions = LayoutOptions.Start;
                text.SetBinding(Label.TextProperty, CreateTemplateBinding("Text", BindingMode.OneWay));

                // A second binding on the same Text path drives IsVisible through the converter.
                // It is built by hand because CreateTemplateBinding takes no converter.
                var isNullOrEmptyConverterBinding = new TemplateBindingExtension();
                isNullOrEmptyConverterBinding.Mode = BindingMode.OneWay;
                // The target property here is a reflected PropertyInfo rather than a
                // BindableProperty, because the converter is assigned to the extension object, not
                // to a bindable element.
                isNullOrEmptyConverterBinding.Converter = (IValueConverter)ProvideStaticResource(
                    "IsNullOrEmptyConverter",
                    nameScope,
                    typeof(TemplateBindingExtension).GetRuntimeProperty("Converter"),
                    isNullOrEmptyConverterBinding, text, rootGrid, rootStackLayout);
                isNullOrEmptyConverterBinding.Path = "Text";
                text.SetBinding(VisualElement.IsVisibleProperty, ((IMarkupExtension<BindingBase>)isNullOrEmptyConverterBinding).ProvideValue(null));
                rootGrid.Children.Add(text);

                rootStackLayout.Children.Add(rootGrid);
                return rootStackLayout;
            }

            /// <summary>
            /// Sets StyleId only when it is still null, so a StyleId that is already set is kept.
            /// </summary>
            private static void RegisterElement(INameScope nameScope, string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// The template binding needs no service provider, so ProvideValue gets null. When no
            /// mode is given, the default mode is used.
            /// </summary>
            private static BindingBase CreateTemplateBinding(string path, BindingMode mode = BindingMode.Default) {
                var binding = new TemplateBindingExtension();
                binding.Mode = mode;
                binding.Path = path;
                return ((IMarkupExtension<BindingBase>)binding).ProvideValue(null);
            }

            /// <summary>
            /// The combined array puts targets first and parentValues after them. For example, 3
            /// targets and 2 parent values give 5 slots: targets at 0 to 2, parents at 3 and 4.
            /// </summary>
            private object ProvideStaticResource(string key, INameScope nameScope, object targetProperty, params object[] targets) {
                var objectAndParents = new object[targets.Length + parentValues.Length];
                targets.CopyTo(objectAndParents, 0);
                parentValues.CopyTo(objectAndParents, targets.Length);
                var valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
                var serviceProvider = new XamlServiceProvider();
                // One provider object serves both as the value target and as the reference
                // provider.
                serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
                var staticResource = new StaticResourceExtension();
                staticResource.Key = key;
                // The result is an untyped object, and each caller casts it to the type its
                // property expects.
                return ((IMarkupExtension)staticResource).ProvideValue(serviceProvider);
            }
        }
    }
}
