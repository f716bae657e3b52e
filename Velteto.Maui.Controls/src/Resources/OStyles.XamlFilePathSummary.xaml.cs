using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources;

/// <summary>
/// Ties this dictionary to its XAML file, where the styles are declared.
/// </summary>
[XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : ResourceDictionary
{
}
