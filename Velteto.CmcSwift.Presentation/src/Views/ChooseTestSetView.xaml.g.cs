#pragma warning disable CS1591
namespace Velteto.CmcSwift.Presentation.Views {
    
    
    /// <summary>
    /// ChooseTestSetView
    /// </summary>
    public partial class ChooseTestSetView : global::Velteto.Maui.Controls.OContentPage, global::Velteto.CmcSwift.Applications.Views.IChooseTestSetView {

        private sealed partial class TestSetTemplate {

            internal object LoadDataTemplate() {
                global::Microsoft.Maui.Controls.Grid grid_0 = new global::Microsoft.Maui.Controls.Grid();
                grid_0.SetValue(global::Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, global::Velteto.Maui.Controls.OColors.Slate95);
                grid_0.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "TestSetPanel");

                global::Microsoft.Maui.Controls.HorizontalStackLayout hz = new global::Microsoft.Maui.Controls.HorizontalStackLayout();
                hz.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(14d, 14d, 8d, 12d));
                hz.SetValue(global::Microsoft.Maui.Controls.StackBase.SpacingProperty, 4d);

                global::Microsoft.Maui.Controls.Label label_69 = new global::Microsoft.Maui.Controls.Label();
                label_69.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("TestSetType", converter: global::Velteto.CmcSwift.Presentation.Converters.TestSetTypeConverter.Instance));
                label_69.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "TestSetModel");
                hz.Children.Add(label_69);

                global::Microsoft.Maui.Controls.Label label_70 = new global::Microsoft.Maui.Controls.Label();
                label_70.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("DeviceOptions"));
                label_70.SetValue(global::Microsoft.Maui.Controls.Element.AutomationIdProperty, "TestSetDeviceOptions");
                hz.Children.Add(label_70);
                grid_0.Children.Add(hz);

                global::Microsoft.Maui.Controls.Shapes.Polyline polyline_7 = new global::Microsoft.Maui.Controls.Shapes.Polyline();
                polyline_7.Style = FindResource("Polyline.Triangle") as global::Microsoft.Maui.Controls.Style;
                polyline_7.SetValue(global::Microsoft.Maui.Controls.Shapes.Shape.FillProperty, (global::Microsoft.Maui.Controls.Brush)global::Velteto.Maui.Controls.OColors.Slate70);
                polyline_7.SetValue(global::Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 30d);
                polyline_7.SetValue(global::Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 30d);
                grid_0.Children.Add(polyline_7);
                return grid_0;
            }

            private object FindResource(string key) {
                foreach (object value in parentValues) {
                    if (value is global::Microsoft.Maui.Controls.VisualElement element && element.Resources.TryGetValue(key, out object resource)) {
                        return resource;
                    }
                }
                object applicationResource = null;
                global::Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(key, out applicationResource);
                return applicationResource;
            }
        }
    }
}
#pragma warning restore CS1591
