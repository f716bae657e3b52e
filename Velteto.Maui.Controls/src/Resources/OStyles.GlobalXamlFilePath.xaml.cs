namespace Velteto.Maui.Controls.Resources;

using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;

/// <summary>
/// Predefined styles for UI elements.
/// </summary>
[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : global::Microsoft.Maui.Controls.ResourceDictionary
{
}
