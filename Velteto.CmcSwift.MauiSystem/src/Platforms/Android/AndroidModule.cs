/*
 * Registers the Android implementations of the Bluetooth, device presentation and localization
 * services, each as a singleton.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.MauiSystem.Platforms.Android.Services;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;

namespace Velteto.CmcSwift.MauiSystem.Platforms.Android;

public class AndroidModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // A single BluetoothService instance serves both IBluetoothService and
        // IExternalDeviceControl, because SingleInstance applies to the registration as a whole.
        builder.RegisterType<BluetoothService>().As<IBluetoothService>()
                                                .As<IExternalDeviceControl>()
                                                .SingleInstance();

        builder.RegisterType<DevicePresentationService>().As<IDevicePresentationService>()
                                                         .SingleInstance();

        builder.RegisterType<LocalizationService>().As<ILocalizationService>()
                                                   .SingleInstance();
    }
}
