/*
 * A resource dictionary whose entries come from its paired XAML markup, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageResources : ResourceDictionary
    {
        public ImageResources()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
