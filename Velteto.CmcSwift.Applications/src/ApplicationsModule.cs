/*
 * Sets up the Autofac container for the application layer, registering the app, execution and
 * security controllers and every page view model as single instances. Each type is built once per
 * container and shared by everything that resolves it. Several types are also exposed under
 * service interfaces, so code asking for that interface gets the same object the UI uses. For
 * example, navigation requests reach the shell view model, and binary input queries reach the
 * binary inputs page model.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Controllers;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;

namespace Velteto.CmcSwift.Applications;

/// <summary>
/// Registers the components of the Application layer.
/// </summary>
public class ApplicationsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // AppController is registered under itself and two interfaces with SingleInstance, so
        // resolving IAppController or IAppLifecycle returns that same object.
        builder.RegisterType<AppController>().AsSelf().As<IAppController>().As<IAppLifecycle>().SingleInstance();

        // Consumers of IExecutionService get the same ExecutionController instance that is
        // resolved by its own type.
        builder.RegisterType<ExecutionController>().AsSelf().As<IExecutionService>().SingleInstance();
        builder.RegisterType<SecurityController>().AsSelf().SingleInstance();

        builder.RegisterType<AboutViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<AssociateViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<AnalogOutputsViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<AuxDCViewModel>().AsSelf().SingleInstance();
        // The binary inputs page model also serves as IBinaryInputsService, so service users and
        // the page share state.
        builder.RegisterType<BinaryInputsViewModel>().AsSelf().As<IBinaryInputsService>().SingleInstance();
        builder.RegisterType<BinaryOutputsViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ChooseTestSetViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ConfigureAnalogOutputsViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ConnectHelpViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<ControlGalleryViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<DebounceDeglitchViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<DebugViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<EventsViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<LicenseViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<SecurityCredentialsInvalidViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<SecurityLevel2ExpectedViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<PolarityCheckViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<SetAllBinaryInputsViewModel>().AsSelf().SingleInstance();
        // The shell view model is the INavigationService, so the NavigateBack calls made by page
        // models such as AssociateViewModel go through it.
        builder.RegisterType<ShellViewModel>().AsSelf().As<INavigationService>().SingleInstance();
        builder.RegisterType<StartPageViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<SystemConfigViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<TechnicalSupportViewModel>().AsSelf().SingleInstance();
        builder.RegisterType<TestViewModel>().AsSelf().SingleInstance();
    }
}
