/*
 * Builds the visual tree for a slider-style control template: a horizontal layout wraps a
 * two-column grid, with three stacked icon-font images in the first column and a text label in the
 * second. Press, move and release gestures on the root layout are forwarded through template
 * bindings to the templated parent's DownCommand, MovedCommand and ReleasedCommand. The parent
 * drives the thumb's horizontal offset, the colours, the circle's opacity and the text. The font
 * family and label colour come from Application.Current.Resources, which must contain
 * "VeltetoIconFont" as a string and "Color.Slate20" as a Color before the template is loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Velteto.CmcSwift.Presentation.GestureRecognizers;

namespace Velteto.CmcSwift.Presentation.Resources
{
	public partial class CustomControlResources : global::Xamarin.Forms.ResourceDictionary {

		private sealed partial class df {

			/// <summary>
			/// Each call creates a fresh, independent set of elements, so every templated control
			/// gets its own tree and nothing is shared between instances.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				GestureRecognizerLayout rootLayout = new GestureRecognizerLayout ();
				Grid rootGrid = new Grid ();
				Image circleIcon = new Image ();
				Image iconBar = new Image ();
				Image iconThumb = new Image ();
				Label text = new Label ();

				// The name scope is attached to the root, so the registered names resolve only
				// within this instance. Each element's StyleId is given the same name.
				NameScope nameScope = new NameScope ();
				NameScope.SetNameScope (rootLayout, nameScope);
				((INameScope)nameScope).RegisterName ("rootLayout", rootLayout);
				rootLayout.StyleId = "rootLayout";
				((INameScope)nameScope).RegisterName ("rootGrid", rootGrid);
				rootGrid.StyleId = "rootGrid";
				((INameScope)nameScope).RegisterName ("circleIcon", circleIcon);
				circleIcon.StyleId = "circleIcon";
				((INameScope)nameScope).RegisterName ("iconBar", iconBar);
				iconBar.StyleId = "iconBar";
				((INameScope)nameScope).RegisterName ("iconThumb", iconThumb);
				iconThumb.StyleId = "iconThumb";
				((INameScope)nameScope).RegisterName ("text", text);
				text.StyleId = "text";

				rootLayout.SetValue (StackLayout.OrientationProperty, StackOrientation.Horizontal);
				rootLayout.SetValue (StackLayout.SpacingProperty, 0d);

				// The recognizers are attached to the root layout rather than to the thumb, so a
				// touch anywhere in the control, including over the label, reaches the three
				// commands.
				PressedGestureRecognizer pressedGestureRecognizer = new PressedGestureRecognizer ();
				pressedGestureRecognizer.SetBinding (GestureRecognizerCore.CommandProperty, new TemplateBinding ("DownCommand"));
				rootLayout.GestureRecognizers.Add (pressedGestureRecognizer);
				MovedGestureRecognizer movedGestureRecognizer = new MovedGestureRecognizer ();
				movedGestureRecognizer.SetBinding (GestureRecognizerCore.CommandProperty, new TemplateBinding ("MovedCommand"));
				rootLayout.GestureRecognizers.Add (movedGestureRecognizer);
				ReleasedGestureRecognizer releasedGestureRecognizer = new ReleasedGestureRecognizer ();
				releasedGestureRecognizer.SetBinding (GestureRecognizerCore.CommandProperty, new TemplateBinding ("ReleasedCommand"));
				rootLayout.GestureRecognizers.Add (releasedGestureRecognizer);

				// The grid has a fixed 50 height and sits at the start of the row. Its width
				// follows its content but is at least 60.
				rootGrid.BackgroundColor = Color.Transparent;
				rootGrid.HorizontalOptions = LayoutOptions.Start;
				rootGrid.HeightRequest = 50d;
				rootGrid.MinimumWidthRequest = 60d;
				rootGrid.ColumnSpacing = 0d;
				rootGrid.RowSpacing = 0d;
				rootGrid.Padding = new Thickness (0d);
				rootGrid.Margin = new Thickness (0d);
				// With both columns Auto, column 0 takes the width of the widest icon and column 1
				// the width of the label.
				rootGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				rootGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });

				// The three images set no Grid.Column or Grid.Row, so they overlap in cell 0,0 and
				// are drawn in the order they are added: circle at the back, then bar, then thumb.
				// The circle and the thumb both bind TranslationX to ThumbPosition, so they slide
				// together while the bar stays put.
				circleIcon.VerticalOptions = LayoutOptions.Center;
				circleIcon.HorizontalOptions = LayoutOptions.Center;
				circleIcon.Margin = new Thickness (0d);
				circleIcon.SetBinding (VisualElement.TranslationXProperty, new TemplateBinding ("ThumbPosition"));
				circleIcon.SetBinding (VisualElement.OpacityProperty, new TemplateBinding ("CircleOpacity"));
				FontImageSource circleSource = new FontImageSource ();
				circleSource.Glyph = "\ue90a";
				circleSource.FontFamily = (string)Application.Current.Resources ["VeltetoIconFont"];
				// The circle uses the same glyph as the thumb but at size 34 instead of 20, so it
				// draws as a larger copy behind the thumb.
				circleSource.Size = 34d;
				circleSource.SetBinding (FontImageSource.ColorProperty, new TemplateBinding ("CustomCircleColor"));
				circleIcon.Source = circleSource;
				rootGrid.Children.Add (circleIcon);

				iconBar.VerticalOptions = LayoutOptions.Center;
				iconBar.HorizontalOptions = LayoutOptions.Center;
				iconBar.Margin = new Thickness (0d);
				// The bar's source sets no Size, so FontImageSource uses its default size.
				FontImageSource barSource = new FontImageSource ();
				barSource.Glyph = "\ue912";
				barSource.FontFamily = (string)Application.Current.Resources ["VeltetoIconFont"];
				barSource.SetBinding (FontImageSource.ColorProperty, new TemplateBinding ("BarColor"));
				iconBar.Source = barSource;
				rootGrid.Children.Add (iconBar);

				iconThumb.VerticalOptions = LayoutOptions.Center;
				iconThumb.HorizontalOptions = LayoutOptions.Center;
				iconThumb.Margin = new Thickness (0d);
				iconThumb.SetBinding (VisualElement.TranslationXProperty, new TemplateBinding ("ThumbPosition"));
				FontImageSource thumbSource = new FontImageSource ();
				thumbSource.Glyph = "\ue90a";
				thumbSource.FontFamily = (string)Application.Current.Resources ["VeltetoIconFont"];
				thumbSource.Size = 20d;
				thumbSource.SetBinding (FontImageSource.ColorProperty, new TemplateBinding ("ThumbColor"));
				iconThumb.Source = thumbSource;
				rootGrid.Children.Add (iconThumb);

				// The label goes in column 1, 5 units right of the icons. Its text flows one way
				// from the templated parent.
				text.SetValue (Grid.ColumnProperty, 1);
				text.Margin = new Thickness (5d, 0d, 0d, 0d);
				text.TextColor = (Color)Application.Current.Resources ["Color.Slate20"];
				text.VerticalTextAlignment = TextAlignment.Center;
				text.HorizontalTextAlignment = TextAlignment.Start;
				text.VerticalOptions = LayoutOptions.Center;
				text.HorizontalOptions = LayoutOptions.Start;
				text.SetBinding (Label.TextProperty, new TemplateBinding ("Text", BindingMode.OneWay));
				rootGrid.Children.Add (text);

				((Layout<View>)rootLayout).Children.Add (rootGrid);

				return rootLayout;
			}
		}
	}
}
