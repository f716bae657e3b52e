using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;

#pragma warning disable IDE1006 // Naming Styles

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class StartPageView : OContentPage, IStartPageView
    {
    }
}
