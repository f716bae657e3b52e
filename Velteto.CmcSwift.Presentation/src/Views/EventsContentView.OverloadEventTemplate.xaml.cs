/*
 * Builds in code the visual tree for one event row: a white outer grid whose 2-unit bottom padding
 * leaves a white strip under a tinted inner grid. The inner grid holds a truncating name label and
 * a right-aligned time label. Both labels bind to the row's binding context and take the
 * "EventLabel" style as a dynamic resource, so changing that resource restyles rows already built.
 * Each call returns a new tree.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Presentation.Converters;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views
{
        public partial class EventsContentView : ContentView
        {
            private sealed partial class OverloadEventTemplate {
                internal object LoadDataTemplate() {
                    var eventItem = new Grid
                    {
                        Padding = new Thickness(0, 0, 0, 2),
                        Background = Brush.White,
                        HeightRequest = 30,
                        AutomationId = "eventItem"
                    };

                    // Column 0 gets whatever width remains after column 1's fixed 120 units, so a
                    // long name is cut at the tail instead of pushing the time out.
                    var overloadEventItem = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection(
                            new ColumnDefinition(GridLength.Star),
                            new ColumnDefinition(new GridLength(120))),
                        BackgroundColor = OColors.Slate105,
                        Padding = new Thickness(5, 0),
                        AutomationId = "overloadEventItem"
                    };

                    var overloadEvent = new Label
                    {
                        LineBreakMode = LineBreakMode.TailTruncation,
                        AutomationId = "overloadEvent"
                    };
                    overloadEvent.SetDynamicResource(VisualElement.StyleProperty, "EventLabel");
                    // EventItemType and Name are combined by the multi-converter, and a change to
                    // either one recomputes the text.
                    overloadEvent.SetBinding(Label.TextProperty, new MultiBinding
                    {
                        Converter = OverloadEventNameMultiConverter.Instance,
                        Mode = BindingMode.OneWay,
                        Bindings =
                        {
                            new Binding("EventItemType", BindingMode.OneWay),
                            new Binding("Name", BindingMode.OneWay)
                        }
                    });
                    overloadEventItem.Children.Add(overloadEvent);

                    var eventTime = new Label
                    {
                        HorizontalOptions = LayoutOptions.End,
                        AutomationId = "eventTime"
                    };
                    // Without this the time label would default to column 0 and overlap the name.
                    Grid.SetColumn(eventTime, 1);
                    // "+" reaches RelativeEventTimeConverter as its converter parameter.
                    eventTime.SetBinding(Label.TextProperty, new Binding("RelativeTime", BindingMode.OneWay, RelativeEventTimeConverter.Instance, "+"));
                    eventTime.SetDynamicResource(VisualElement.StyleProperty, "EventLabel");
                    overloadEventItem.Children.Add(eventTime);

                    eventItem.Children.Add(overloadEventItem);
                    return eventItem;
                }
            }
        }
}
