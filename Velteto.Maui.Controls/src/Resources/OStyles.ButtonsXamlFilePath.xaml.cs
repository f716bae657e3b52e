using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;
using Microsoft.Maui;

using Velteto.Maui.Controls.Buttons;
namespace Velteto.Maui.Controls.Resources;

[XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : ResourceDictionary{}
