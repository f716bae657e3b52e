/*
 * Autofac module that registers LogSettings as the one shared ILogSettings instance.
 */
using Autofac;
using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.MauiSystem;

public class MauiSystemModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<LogSettings>().As<ILogSettings>()
               .SingleInstance();
    }
}
