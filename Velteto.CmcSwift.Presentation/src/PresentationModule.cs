/*
 * Tells the Autofac container which Presentation class to create for each view and service
 * interface that the Applications layer asks for. Every registration is a single instance, so all
 * resolutions of one interface within a container share one object and its state.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.CmcSwift.Presentation.Views;

namespace Velteto.CmcSwift.Presentation;

/// <summary>
/// Registers the views of the Presentation layer for their view interfaces, and its services.
/// </summary>
public class PresentationModule : Module
{
    /// <summary>
    /// Autofac runs this when the module is registered with a container builder. Each interface
    /// appears once here, so no registration overrides another; in Autofac, a later registration
    /// for the same service would become the default.
    /// </summary>
    protected override void Load(ContainerBuilder builder)
    {
        // The view models are singletons, so each view is created once for its view model.
        builder.RegisterType<ShellView>().As<IShellView>().SingleInstance();
        builder.RegisterType<StartPageView>().As<IStartPageView>().SingleInstance();
        builder.RegisterType<ChooseTestSetView>().As<IChooseTestSetView>().SingleInstance();
        builder.RegisterType<TechnicalSupportView>().As<ITechnicalSupportView>().SingleInstance();
        builder.RegisterType<AboutView>().As<IAboutView>().SingleInstance();
        builder.RegisterType<LicenseView>().As<ILicenseView>().SingleInstance();
        builder.RegisterType<DebugView>().As<IDebugView>().SingleInstance();
        builder.RegisterType<ControlGalleryView>().As<IControlGalleryView>().SingleInstance();
        builder.RegisterType<ConnectHelpView>().As<IConnectHelpView>().SingleInstance();
        builder.RegisterType<AssociateView>().As<IAssociateView>().SingleInstance();
        builder.RegisterType<TestView>().As<ITestView>().SingleInstance();
        builder.RegisterType<EventsView>().As<IEventsView>().SingleInstance();
        builder.RegisterType<AuxDCView>().As<IAuxDCView>().SingleInstance();
        builder.RegisterType<PolarityCheckView>().As<IPolarityCheckView>().SingleInstance();
        builder.RegisterType<SecurityCredentialsInvalidView>().As<ISecurityCredentialsInvalidView>().SingleInstance();
        builder.RegisterType<SecurityLevel2ExpectedView>().As<ISecurityLevel2ExpectedView>().SingleInstance();

        // The configuration screens.
        builder.RegisterType<AnalogOutputsView>().As<IAnalogOutputsView>().SingleInstance();
        builder.RegisterType<ConfigureAnalogOutputsView>().As<IConfigureAnalogOutputsView>().SingleInstance();
        builder.RegisterType<SystemConfigView>().As<ISystemConfigView>().SingleInstance();
        builder.RegisterType<BinaryInputsView>().As<IBinaryInputsView>().SingleInstance();
        builder.RegisterType<SetAllBinaryInputsView>().As<ISetAllBinaryInputsView>().SingleInstance();
        builder.RegisterType<DebounceDeglitchView>().As<IDebounceDeglitchView>().SingleInstance();
        builder.RegisterType<BinaryOutputsView>().As<IBinaryOutputsView>().SingleInstance();

        builder.RegisterType<TestSetService>().As<ITestSetService>().SingleInstance();
        builder.RegisterType<DataService>().As<IDataService>().SingleInstance();
        builder.RegisterType<MessageService>().As<IMessageService>().SingleInstance();
        // App's constructor receives this service and calls Initialize on it to load the settings.
        // That happens before the lazily resolved app controller is first used, so the controller
        // and its services see loaded settings.
        builder.RegisterType<AppInfoService>().As<IAppInfoService>().SingleInstance();
        // AsSelf lets App take the concrete SettingsService in its constructor and save it in
        // OnSleep. Because of SingleInstance, that is the same object that consumers of
        // ISettingsService get.
        builder.RegisterType<SettingsService>().AsSelf().As<System.Waf.Applications.Services.ISettingsService>().SingleInstance();
        builder.RegisterType<SystemService>().As<ISystemService>().SingleInstance();
        builder.RegisterType<FeedbackService>().As<IFeedbackService>().SingleInstance();
    }
}
