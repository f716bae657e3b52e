/*
 * Builds a Xamarin.Forms resource dictionary whose entries come from its XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomControlResources : ResourceDictionary
    {
        public CustomControlResources()
        {
            // Loads the XAML-declared resources into this dictionary; without this call it stays
            // empty.
            InitializeComponent();
        }
    }
}
