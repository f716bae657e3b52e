/*
 * Registers four Android implementations with Autofac, each as a single instance, so every resolve
 * of a service interface returns one shared object for the container's lifetime.
 */
using Autofac;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Droid.Services;
using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.Droid;

/// <summary>
/// Registers the Android specific services.
/// </summary>
public class AndroidModule : Module
{
    /// <inheritdoc />
    protected override void Load(ContainerBuilder builder)
    {
        // A single BluetoothService instance backs both IBluetoothService and
        // IBluetoothCoreService, so state changed through one interface is visible through the
        // other.
        builder
            .RegisterType<BluetoothService>()
            .As<IBluetoothService>()
            .As<IBluetoothCoreService>()
            .SingleInstance();

        builder
            .RegisterType<DeviceDiscoveryService>()
            .As<IDeviceDiscoveryService>()
            .SingleInstance();

        builder
            .RegisterType<DevicePresentationService>()
            .As<IDevicePresentationService>()
            .SingleInstance();

        builder
            .RegisterType<RendererResolver>()
            .As<IRendererResolver>()
            .SingleInstance();
    }
}
