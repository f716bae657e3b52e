using System.Reflection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls;

/// <summary>
/// {oc:OBrush Name}: a brush of the colour that OColors or the application's resources hold under that name; none
/// when neither has it.
/// </summary>
[ContentProperty(nameof(Name))]
public class OBrushExtension : IMarkupExtension<Brush?>
{
    public string Name { get; set; } = "";

    public Brush? ProvideValue(IServiceProvider serviceProvider)
    {
        var color = typeof(OColors).GetField(Name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as Color;
        if (color is null && Application.Current?.Resources.TryGetValue(Name, out var resource) == true)
        {
            color = resource as Color;
        }
        return color is null ? null : new SolidColorBrush(color);
    }

    object? IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
