/*
 * Code-behind for a compiled XAML resource dictionary that loads its entries when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageResources : ResourceDictionary {
		public ImageResources() {
			InitializeComponent();
		}
	}
}
