using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.CmcSwift.Presentation.TemplateSelectors;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// The View of the System Config.
/// </summary>
public partial class SystemConfigView : OContentPage, ISystemConfigView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SystemConfigView"/> class.
    /// </summary>
    public SystemConfigView()
    {
        // Must run before any BindingContext is set, because it builds the templates and bindings
        // that read it.
        InitializeComponent();
    }

    /// <summary>
    /// Implemented explicitly so IView callers reach the page's own BindingContext, which the XAML
    /// compiled bindings resolve against as a SystemConfigViewModel.
    /// </summary>
    object System.Waf.Applications.IView.BindingContext
    {
        get => base.BindingContext;
        set => base.BindingContext = value;
    }
}
