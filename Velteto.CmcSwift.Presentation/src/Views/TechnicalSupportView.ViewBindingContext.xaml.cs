/*
 * Routes IView.BindingContext through to the page's own BindingContext, so code holding this view
 * as an IView shares one binding context.
 */
using System.Waf.Applications;
using IView = System.Waf.Applications.IView;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.Maui.Controls;
namespace Velteto.CmcSwift.Presentation.Views;
public partial class TechnicalSupportView : OContentPage, ITechnicalSupportView
{
    /// <summary>
    /// Explicit implementation, reachable only through an IView reference.
    /// </summary>
    object IView.BindingContext
    {
        get
        {
            return BindingContext;
        }
        set
        {
            BindingContext = value;
        }
    }
}
