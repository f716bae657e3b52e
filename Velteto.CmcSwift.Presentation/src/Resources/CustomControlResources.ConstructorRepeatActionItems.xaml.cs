/*
 * Builds a Xamarin.Forms resource dictionary whose entries are defined in its paired XAML, which
 * is compiled at build time.
 */
using Velteto.CmcSwift.Presentation.ActionControlItems;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomControlResources : ResourceDictionary
    {
        /// <summary>
        /// Basic Constructor for Custom Resource Dictionary XAML.
        /// </summary>
        public CustomControlResources()
        {
            // Loads the entries declared in the XAML markup. Without this call the dictionary
            // stays empty.
            InitializeComponent();
        }

    }
}
