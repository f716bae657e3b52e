using System.Waf.Applications;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.Helpers;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Views;
/// <summary>
/// Interaction logic for PolarityCheckView.xaml
/// </summary>
public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView
{
    /// <summary>
    /// Static so XAML can reach it through x:Static; one converter instance is shared by every
    /// bound element on this page.
    /// </summary>
    public static IValueConverter SignalToDisplay { get; } = new SignalToDisplayConverter();
    /// <summary>
    /// Explicit implementation routes the view interface's BindingContext to the MAUI page
    /// property.
    /// </summary>
    object IView.BindingContext
    {
        get { return BindingContext; }
        set { BindingContext = value; }
    }
}
