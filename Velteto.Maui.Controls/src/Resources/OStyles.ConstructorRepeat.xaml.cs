/*
 * A resource dictionary whose entries are loaded from its paired XAML file when constructed.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Velteto.Maui.Controls.Resources;

[XamlFilePath("Resources\\OStyles.xaml")]
public partial class OStyles : ResourceDictionary
{
	public OStyles()
	{
		// Without this call the dictionary would stay empty.
		InitializeComponent();
	}
}
