/*
 * Builds the events view in code by registering label styles and item templates, then placing a
 * header whose rows swap on connection state above a scrolling event list.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class EventsContentView : ContentView
{
	[MemberNotNull(nameof(elapsedTimeLabel))]
	private void InitializeComponent()
	{
		var causeLabelStyle = new Style(typeof(Label)) { BasedOn = (Style?)FindResource("LabelBase") };
		causeLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
		causeLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
		causeLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = OFonts.RobotoRegular });
		Resources.Add("CauseLabel", causeLabelStyle);

		var eventLabelStyle = new Style(typeof(Label)) { BasedOn = (Style?)FindResource("LabelBase") };
		eventLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
		eventLabelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
		Resources.Add("EventLabel", eventLabelStyle);

		var causeEventTemplate = LoadCauseEventTemplate();
		Resources.Add("CauseEventTemplate", causeEventTemplate);
		var effectEventTemplate = new DataTemplate(LoadEffectEventTemplate);
		Resources.Add("EffectEventTemplate", effectEventTemplate);
		var overloadEventTemplate = new DataTemplate(new OverloadEventTemplate().LoadDataTemplate);
		Resources.Add("OverloadEventTemplate", overloadEventTemplate);

		var eventItemTemplateSelector = new EventItemTemplateSelector
		{
			CauseEventTemplate = causeEventTemplate,
			EffectEventTemplate = effectEventTemplate,
			OverloadEventTemplate = overloadEventTemplate
		};
		Resources.Add("EventItemTemplateSelector", eventItemTemplateSelector);

		var rootGrid = new Grid
		{
			RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star))
		};

		var headerGrid = new Grid
		{
			BackgroundColor = OColors.Slate90,
			Margin = new Thickness(5d),
			Padding = new Thickness(5d, 10d)
		};

		var startedOnGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto)),
			ColumnSpacing = 4d
		};
		startedOnGrid.SetBinding(IsVisibleProperty, new Binding("TestSetService.IsConnected", converter: InvertBoolConverter.Instance));

		var startedOnLabel = new Label
		{
			LineBreakMode = LineBreakMode.WordWrap,
			Style = eventLabelStyle,
			AutomationId = "startedOnGlobalTime"
		};
		var startedOnText = new MultiBinding { StringFormat = "{0} {1:D}" };
		startedOnText.Bindings.Add(new Binding(".", BindingMode.OneTime, source: Properties.Resources.StartedOn));
		startedOnText.Bindings.Add(new Binding("Root.TestResult.Date") { TargetNullValue = "" });
		startedOnLabel.SetBinding(Label.TextProperty, startedOnText);
		startedOnGrid.Children.Add(startedOnLabel);

		var globalTimeLabel = new Label
		{
			LineBreakMode = LineBreakMode.TailTruncation,
			HorizontalOptions = LayoutOptions.End,
			Style = eventLabelStyle,
			AutomationId = "globalTime"
		};
		Grid.SetColumn(globalTimeLabel, 1);
		globalTimeLabel.SetBinding(Label.TextProperty, new Binding("Root.TestResult.Date", stringFormat: "{0:T}"));
		startedOnGrid.Children.Add(globalTimeLabel);
		headerGrid.Children.Add(startedOnGrid);

		var upcomingEventGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star))
		};
		upcomingEventGrid.SetBinding(IsVisibleProperty, new Binding("TestSetService.IsConnected"));

		var upcomingEventNameLabel = new Label
		{
			LineBreakMode = LineBreakMode.MiddleTruncation,
			Style = eventLabelStyle,
			AutomationId = "upcommingEventName"
		};
		upcomingEventNameLabel.SetBinding(Label.TextProperty, new Binding("UpcomingEventItem.Name"));
		upcomingEventGrid.Children.Add(upcomingEventNameLabel);

		var upcomingEventValueLabel = new Label
		{
			HorizontalOptions = LayoutOptions.End,
			LineBreakMode = LineBreakMode.TailTruncation,
			Style = eventLabelStyle,
			AutomationId = "upcommingEventValue"
		};
		Grid.SetColumn(upcomingEventValueLabel, 1);
		upcomingEventValueLabel.SetBinding(Label.TextProperty, new Binding("UpcomingEventItem.Value"));
		upcomingEventGrid.Children.Add(upcomingEventValueLabel);

		elapsedTimeLabel = new Label
		{
			Text = " ",
			HorizontalOptions = LayoutOptions.End,
			Style = eventLabelStyle,
			AutomationId = "elapsedTime"
		};
		Grid.SetColumn(elapsedTimeLabel, 2);
		upcomingEventGrid.Children.Add(elapsedTimeLabel);
		headerGrid.Children.Add(upcomingEventGrid);
		rootGrid.Children.Add(headerGrid);

		var eventList = new VerticalStackLayout
		{
			Margin = new Thickness(5d, 0d, 5d, 20d),
			AutomationId = "eventList"
		};
		eventList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("EventList"));
		BindableLayout.SetItemTemplateSelector(eventList, eventItemTemplateSelector);

		var scrollView = new ScrollView
		{
			VerticalScrollBarVisibility = ScrollBarVisibility.Always,
			Content = eventList
		};
		Grid.SetRow(scrollView, 1);
		rootGrid.Children.Add(scrollView);

		Content = rootGrid;
	}

	private object? FindResource(string key)
	{
		// Local resources win over application-wide ones, and a key in neither gives null.
		if (Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current is not null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
