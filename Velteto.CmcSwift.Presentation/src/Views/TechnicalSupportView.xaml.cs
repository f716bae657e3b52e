/*
 * Code-behind for the technical support page, served through its view interface; it only loads the
 * markup.
 */
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;
public partial class TechnicalSupportView : OContentPage, Applications.Views.ITechnicalSupportView
{
    #region Construction and Destruction
    public TechnicalSupportView()
    {
        // Builds the controls declared in the page's XAML.
        InitializeComponent();
    }
    #endregion

}
