/*
 * Resource dictionary whose entries come from its build-time compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomControlResources : ResourceDictionary {
        public CustomControlResources() {
            // Loads the XAML-defined entries into this dictionary.
            InitializeComponent();
        }
    }
}
