using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources;

[XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : ResourceDictionary
{
}
