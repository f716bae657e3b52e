/*
 * Builds in code the row shown for an effect event: a white outer grid whose 2-unit bottom padding
 * leaves a strip below a three-column grid holding name, icon and time. Every binding is OneTime,
 * so a row keeps its item's values from bind time. Both labels take the "EventLabel" style from
 * this view's resources, else the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class EventsContentView : ContentView
{
	private object LoadEffectEventTemplate()
	{
		var eventItem = new Grid
		{
			Padding = new Thickness(0, 0, 0, 2),
			Background = Brush.White,
			HeightRequest = 30,
			AutomationId = "eventItem"
		};

		// The name column takes the leftover width, the icon sizes to its glyph, and the time
		// column is fixed at 120 units.
		var effectEventItem = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(new GridLength(120))),
			BackgroundColor = OColors.Slate105,
			Padding = new Thickness(5, 0),
			AutomationId = "effectEventItem"
		};

		var eventName = new Label
		{
			LineBreakMode = LineBreakMode.MiddleTruncation
		};
		eventName.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneTime));
		eventName.Style = FindEventLabelStyle();
		eventName.AutomationId = "eventName";
		effectEventItem.Children.Add(eventName);

		var highLowImage = new OIcon
		{
			Color = OColors.Slate20,
			FontFamily = "CmcSwiftIcons",
			HorizontalOptions = LayoutOptions.End,
			AutomationId = "highLowImage"
		};
		Grid.SetColumn(highLowImage, 1);
		// Binding to "." hands the whole event item to the converter rather than one property.
		highLowImage.SetBinding(OIcon.GlyphProperty, new Binding(".", BindingMode.OneTime, EffectIconConverter.Instance));
		highLowImage.SetBinding(SemanticProperties.DescriptionProperty, new Binding(".", BindingMode.OneTime, EffectIconAutomationConverter.Instance));
		effectEventItem.Children.Add(highLowImage);

		var eventTime = new Label
		{
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetColumn(eventTime, 2);
		// The "+" string reaches the converter as its parameter.
		eventTime.SetBinding(Label.TextProperty, new Binding("RelativeTime", BindingMode.OneTime, RelativeEventTimeConverter.Instance, "+"));
		eventTime.Style = FindEventLabelStyle();
		eventTime.AutomationId = "eventTime";
		effectEventItem.Children.Add(eventTime);

		eventItem.Children.Add(effectEventItem);
		return eventItem;
	}

	private Style FindEventLabelStyle()
	{
		// This view's resources win over the application's; if neither has the key, or the value
		// is no Style, null leaves the label's default style.
		if (Resources.TryGetValue("EventLabel", out var value) || Application.Current?.Resources.TryGetValue("EventLabel", out value) == true)
		{
			return value as Style;
		}
		return null;
	}
}
