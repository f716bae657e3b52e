/*
 * Builds the data template that lays out one cause-event row for EventsContentView. The row is an
 * outer grid with a white inner grid holding a cause name, an icon, an optional value and a
 * relative time. Each element binds once to the row's item, mostly by passing the whole item to
 * converter singletons. Every label gets its CauseLabel style from a local helper that checks the
 * view's own resources before the application's.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Domain.TestResults;
using Velteto.Maui.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.CmcSwift.Presentation.TemplateSelectors;

namespace Velteto.CmcSwift.Presentation.Views {
	public partial class EventsContentView : global::Microsoft.Maui.Controls.ContentView {
		/// <summary>
		/// Only the template is built here; the factory lambda runs again for each item the
		/// template is used for, so every row gets fresh controls.
		/// </summary>
		private global::Microsoft.Maui.Controls.DataTemplate LoadCauseEventTemplate()
		{
			// Captured so the style lookup inside the factory reads this view's resource
			// dictionary whenever a row is created.
			var rootContentView = this;
			// Called once per label per row, so each lookup sees the current resources rather than
			// a cached style.
			global::Microsoft.Maui.Controls.Style FindCauseLabelStyle()
			{
				// A style defined on the view wins over an application-wide one with the same key.
				if (rootContentView.Resources.TryGetValue("CauseLabel", out var resource))
					return (global::Microsoft.Maui.Controls.Style)resource;
				// The application dictionary's indexer throws when the key is absent, and the cast
				// throws if the resource is not a Style.
				return (global::Microsoft.Maui.Controls.Style)global::Microsoft.Maui.Controls.Application.Current.Resources["CauseLabel"];
			}
			// This factory creates the element tree that the template returns for each item.
			DataTemplate causeBorderTemplate = new DataTemplate(() => {
				var __rootElement = (global::Microsoft.Maui.Controls.Grid)Activator.CreateInstance(typeof(global::Microsoft.Maui.Controls.Grid));
				// A separate name scope per row keeps element names from clashing between rows
				// built from the same template.
				var scope0 = new global::Microsoft.Maui.Controls.Internals.NameScope();
				global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope (__rootElement, scope0);
				// The 2-unit bottom padding lets the Slate105 background show as a thin strip
				// under the white inner grid, separating rows within the 30-unit height.
				__rootElement.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0d, 0d, 0d, 2d));
				__rootElement.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundProperty, (global::Microsoft.Maui.Controls.Brush)global::Velteto.Maui.Controls.OColors.Slate105);
				__rootElement.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 30d);
				__rootElement.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "eventItem");
				var __rootElementContent = (global::Microsoft.Maui.Controls.Grid)Activator.CreateInstance(typeof(global::Microsoft.Maui.Controls.Grid));
				__rootElement.Children.Add(__rootElementContent);
				// Columns: the name takes the remaining width, the icon and value size to their
				// content, and the time gets a fixed 120 units.
				__rootElementContent.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new global::Microsoft.Maui.Controls.ColumnDefinitionCollection { new ColumnDefinition{ Width = GridLength.Star}, new ColumnDefinition{ Width = GridLength.Auto}, new ColumnDefinition{ Width = new GridLength(120)} });
				__rootElementContent.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundProperty, global::Microsoft.Maui.Controls.Brush.White);
				__rootElementContent.SetValue(global::Microsoft.Maui.Controls.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(5d, 0d));
				__rootElementContent.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "causeEventItem");
				var label = (global::Microsoft.Maui.Controls.Label)Activator.CreateInstance(typeof(global::Microsoft.Maui.Controls.Label));
				__rootElementContent.Children.Add(label);
				// OneTime reads Name once when the row's binding context is set, so later changes
				// to the item do not update the text.
				label.SetBinding (global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Name", global::Microsoft.Maui.Controls.BindingMode.OneTime));
				label.Style = FindCauseLabelStyle();
				// The "." path hands the whole item to the converter, so the line-break mode can
				// depend on any of its properties.
				label.SetBinding (global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, new global::Microsoft.Maui.Controls.Binding(".", global::Microsoft.Maui.Controls.BindingMode.OneTime, global::Velteto.CmcSwift.Presentation.Converters.CauseNameLineBreakModeConverter.Instance));
				label.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "eventCausename");
				var veltetoIcon = (global::Velteto.Maui.Controls.OIcon)Activator.CreateInstance(typeof(global::Velteto.Maui.Controls.OIcon));
				__rootElementContent.Children.Add(veltetoIcon);
				veltetoIcon.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
				// The glyph is chosen from the whole item and drawn with the CmcSwiftIcons font
				// set below.
				veltetoIcon.SetBinding (global::Velteto.Maui.Controls.OIcon.GlyphProperty, new global::Microsoft.Maui.Controls.Binding(".", global::Microsoft.Maui.Controls.BindingMode.OneTime, global::Velteto.CmcSwift.Presentation.Converters.CauseIconConverter.Instance));
				veltetoIcon.SetValue(global::Velteto.Maui.Controls.OIcon.ColorProperty, global::Velteto.Maui.Controls.OColors.Slate20);
				veltetoIcon.SetValue(global::Velteto.Maui.Controls.OIcon.FontFamilyProperty, "CmcSwiftIcons");
				veltetoIcon.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
				veltetoIcon.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "closedOpenImage");
				// The accessibility description comes from the whole item as well, through a
				// separate converter.
				veltetoIcon.SetBinding (global::Microsoft.Maui.Controls.SemanticProperties.DescriptionProperty, new global::Microsoft.Maui.Controls.Binding(".", global::Microsoft.Maui.Controls.BindingMode.OneTime, global::Velteto.CmcSwift.Presentation.Converters.CauseIconAutomationConverter.Instance));
				var eventQuantityValueLabel = (global::Microsoft.Maui.Controls.Label)Activator.CreateInstance(typeof(global::Microsoft.Maui.Controls.Label));
				__rootElementContent.Children.Add(eventQuantityValueLabel);
				// This label shares column 1 with the icon, and both are aligned to the end of the
				// column.
				eventQuantityValueLabel.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 1);
				eventQuantityValueLabel.SetBinding (global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Value", global::Microsoft.Maui.Controls.BindingMode.OneTime));
				eventQuantityValueLabel.SetValue(global::Microsoft.Maui.Controls.Label.LineBreakModeProperty, global::Microsoft.Maui.LineBreakMode.TailTruncation);
				eventQuantityValueLabel.Style = FindCauseLabelStyle();
				// Whether the value shows is decided from the whole item by the converter, not
				// from Value alone.
				eventQuantityValueLabel.SetBinding (global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding(".", global::Microsoft.Maui.Controls.BindingMode.OneTime, global::Velteto.CmcSwift.Presentation.Converters.CauseShowValueStringConverter.Instance));
				eventQuantityValueLabel.SetValue(global::Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, global::Microsoft.Maui.TextAlignment.End);
				eventQuantityValueLabel.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
				eventQuantityValueLabel.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "eventQuantityValueLabel");
				var eventCauseTime = (global::Microsoft.Maui.Controls.Label)Activator.CreateInstance(typeof(global::Microsoft.Maui.Controls.Label));
				__rootElementContent.Children.Add(eventCauseTime);
				eventCauseTime.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
				// Timestamp goes through a converter that turns it into relative time text, shown
				// right-aligned in the fixed-width last column.
				eventCauseTime.SetBinding (global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Timestamp", global::Microsoft.Maui.Controls.BindingMode.OneTime, global::Velteto.CmcSwift.Presentation.Converters.RelativeCauseTimeConverter.Instance));
				eventCauseTime.SetValue(global::Microsoft.Maui.Controls.View.HorizontalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.End);
				eventCauseTime.Style = FindCauseLabelStyle();
				eventCauseTime.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "eventCauseTime");
				// The outer grid is the row's root, so its padding and background wrap everything
				// added above.
				return __rootElement;
			});
			// Callers receive the template, not a row; no controls exist until the factory is
			// invoked.
			return causeBorderTemplate;
		}
	}
}
