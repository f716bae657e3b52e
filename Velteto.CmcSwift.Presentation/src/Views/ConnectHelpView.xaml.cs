/*
 * MAUI page for the connect help view, whose binding context can be read and set through the IView
 * interface.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class ConnectHelpView : OContentPage, IConnectHelpView, System.Waf.Applications.IView
{
    public ConnectHelpView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Explicit implementation passes straight through to the page's own BindingContext.
    /// </summary>
    object System.Waf.Applications.IView.BindingContext { get => BindingContext; set => BindingContext = value; }
}
