/*
 * Defines a resource dictionary whose entries are declared in its paired XAML, which is compiled
 * at build time.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velteto.CmcSwift.Presentation.Converters;

using DrawingImageColors = Velteto.CmcSwift.Presentation.Helpers.DrawingImageColors;

namespace Velteto.CmcSwift.Presentation.Resources
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConverterResources : ResourceDictionary
	{
        public ConverterResources()
        {
			// Loads the entries declared in XAML; without this call the dictionary stays empty.
			InitializeComponent();
        }
    }
}
