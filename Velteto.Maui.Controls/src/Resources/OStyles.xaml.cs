/*
 * Resource dictionary whose entries come from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources;

public partial class OStyles : ResourceDictionary
{
    public OStyles()
    {
        // Loads those XAML-defined entries into this dictionary.
        InitializeComponent();
    }
}
