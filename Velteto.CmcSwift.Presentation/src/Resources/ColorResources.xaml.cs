using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velteto.CmcSwift.Presentation.Resources
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ColorResources : ResourceDictionary
  {
    /// <summary>
    /// Keys like "Color.VeltetoBlue" are defined in the paired XAML file.
    /// </summary>
    public ColorResources()
    {
      // Must run first, or none of the XAML colour keys exist.
      InitializeComponent();
    }
  }
}
