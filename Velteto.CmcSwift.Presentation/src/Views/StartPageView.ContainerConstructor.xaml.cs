/*
 * Builds the start page either directly or from an Autofac container, which gets a child lifetime
 * scope of its own, and lets a WAF controller be attached later through SetController.
 */
using Autofac;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Resources;
using Velteto.Maui.Controls;
using System;
using System.Waf.Applications;
using System.Waf.Applications.Services;
using System.Xml.Linq;
using Container = Autofac.IContainer;

namespace Velteto.CmcSwift.Presentation.Views;
/// <summary>
///     Interaction logic for StartPageView.xaml
/// </summary>
public partial class StartPageView : OContentPage, IStartPageView
{
    private XDocument _appManifest;
    private string _shellMode;

    public StartPageView()
    {
        InitializeComponent();
    }

    public StartPageView(Container container)
        : base(container)
    {
        // Each page built this way opens its own child scope of the container, stored in Resolver.
        Resolver = container.BeginLifetimeScope();
        // The resolved message service is discarded, so this only runs its resolution before
        // InitializeComponent.
        _ = Resolver.Resolve<IMessageService>();
        InitializeComponent();

    }

    public void SetController(System.Waf.Applications.Controller ctrl)
    {
        Controller = ctrl;
    }

    protected void OnSettingsClicked(object? sender, System.EventArgs e)
    {

    }
}
