/*
 * Builds the MAUI application. It registers the app type and UI libraries, loads the icon and
 * Roboto fonts under alias names, and replaces the default DI container with Autofac fed by four
 * modules. It then hands the built service provider to DependencyResolver, so both resolution
 * paths reach the same container.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls.Internals;
using Velteto.CmcSwift.Applications;
using Velteto.CmcSwift.Presentation;
using Velteto.CmcSwift.MauiSystem.Platforms.Android;
using Velteto.Maui;
using Velteto.Maui.Controls;
using PanCardView;
using SkiaSharp.Views.Maui.Controls.Hosting;

namespace Velteto.CmcSwift.MauiSystem;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();

        builder.UseMauiApp<App>()
               .UseMauiCommunityToolkit()
               .UseVeltetoMauiControls()
               .UseCardsView()
               .UseSkiaSharp()
               .ConfigureFonts(x =>
               {
                   // The second argument is the alias that XAML and code use as FontFamily; the
                   // first is the bundled font file.
                   x.AddFont("CmcSwiftIcons.otf", "CmcSwiftIcons");
                   x.AddFont(OFonts.IconsFileName, OFonts.Icons);
                   x.AddFont(OFonts.RobotoMediumFileName, OFonts.RobotoMedium);
                   x.AddFont(OFonts.RobotoRegularFileName, OFonts.RobotoRegular);
               })
               .ConfigureMauiHandlers(x =>
               {
               })
               .ConfigureContainer(new AutofacServiceProviderFactory(x =>
               {
                   // In Autofac the last registration of a service becomes its default, so the
                   // MauiSystem and Android modules can override services registered by the two
                   // earlier modules.
                   x.RegisterModule(new ApplicationsModule());
                   x.RegisterModule(new PresentationModule());
                   
                   x.RegisterModule(new MauiSystemModule());
                   x.RegisterModule(new AndroidModule());
               }));

        var app = builder.Build();
        // Must run after Build, because app.Services exists only then; from here on,
        // DependencyResolver lookups are served by the Autofac-backed provider.
        DependencyResolver.ResolveUsing(app.Services.GetService);

        return app;
    }
}
