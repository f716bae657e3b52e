/*
 * Connects the start page's inherited MAUI binding context to the WAF view interface, so view
 * models can be attached through IView.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Presentation.Views
{
    public partial class StartPageView : Maui.Controls.OContentPage, IStartPageView
    {
        /// <summary>
        /// Explicit implementation, reachable only through an IView reference; both accessors read
        /// and write the inherited page property.
        /// </summary>
        object System.Waf.Applications.IView.BindingContext
        {
            get => base.BindingContext;
            set => base.BindingContext = value;
        }
    }
}
