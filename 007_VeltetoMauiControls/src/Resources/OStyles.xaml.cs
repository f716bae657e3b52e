using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources;

[XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : ResourceDictionary
{
    /// <summary>
    /// Loads the XAML styles; entries exist only after this runs.
    /// </summary>
    public OStyles()
    {
        InitializeComponent();
    }
}
