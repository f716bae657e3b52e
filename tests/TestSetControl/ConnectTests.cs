using System.Net.NetworkInformation;
using Android.Net.Nsd;
using CmcDevice;
using MauiHost;
using Microsoft.Maui.Dispatching;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Interfaces.IResourceManagement;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using Xunit;

namespace Velteto.CmcSwift.Tests.TestSetControl;

/// <summary>
/// The device-control library as Velteto.CmcSwift.Presentation's TestSetService builds it (Velteto.TestSetControl.NTsil.DnsSDAdapter's discovery, Velteto.TestSetControl's controller on the host
/// thread), against the stand-in device that advertises itself in the NSD stand-in's services file.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class ConnectTests : IDisposable
{
    private static readonly TimeSpan timeout = TimeSpan.FromSeconds(15);
    private readonly string services = Path.GetTempFileName();
    private readonly List<DeviceServer> devices = new();
    private readonly HostDispatcher host = HostDispatcher.Start();
    private ITestSetController? controller;

    public ConnectTests() => Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, services);

    public void Dispose()
    {
        host.DispatchAsync(() => controller?.Dispose()).Wait(timeout);
        devices.ForEach(x => x.Dispose());
        File.Delete(services);
    }

    /// <summary>
    /// Velteto.TestSetControl leaves resource info to the app (Velteto.CmcSwift.Presentation's TestSetResourceInfo, not in the build); any bytes do here.
    /// </summary>
    private sealed class ResourceInfo : IResourceInfoService
    {
        public byte[] GetResourceInfo(int mode, int challenge, int variant = 0) => BitConverter.GetBytes(challenge + variant);
    }

    private DeviceServer StartDevice(string model, string serial)
    {
        // On CMEP's port: Velteto.TestSetControl.NTsil.DnsSDAdapter hands on no port from discovery, so the library connects to 2200.
        var device = new DeviceServer();
        device.State.Model = model;
        device.State.SerialNumber = serial;
        device.Start();
        devices.Add(device);
        return device;
    }

    /// <summary>
    /// Creates the controller on the host thread with Velteto.CmcSwift.Presentation's options and starts discovery; once discovery has
    /// found the serial and the host thread has done what that posted, returns the controller's test sets.
    /// </summary>
    private async Task<IReadOnlyList<ITestSet>> DiscoverAsync(string serial)
    {
        var found = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        await host.DispatchAsync(async () =>
        {
            TestSetControlOptions options = new() { WatchdogEngineTimeout = 5000, SendReceiveTimeout = 25000, UploadTimeout = 50000 };
            options.AssociationHostInfo.MacAddresses = [PhysicalAddress.Parse("02-00-00-00-00-01")];
            var deviceControl = DeviceControlFactory.Create(null, _ => { });
            controller = TestSetControllerFactory.Create(deviceControl, new ResourceInfo(), options);
            // Subscribed after the controller, so the controller has taken or ignored the device before this runs.
            deviceControl.DeviceAdded += (_, e) =>
            {
                if (e.Value.SerialNumber == serial)
                {
                    found.TrySetResult();
                }
            };
            await controller.StartDiscoveryAsync();
        });
        await found.Task.WaitAsync(timeout);
        return await host.DispatchAsync(() => controller!.TestSets);
    }

    private static async Task Until(Func<bool> condition)
    {
        using var cancel = new CancellationTokenSource(timeout);
        while (!condition())
        {
            await Task.Delay(50, cancel.Token);
        }
    }

    [Fact]
    public async Task Discovered_device_connects_and_is_associated_once_the_device_accepts()
    {
        var device = StartDevice("CMC356-NET2", "AB123");

        var testSet = Assert.Single(await DiscoverAsync("AB123"));
        await Until(() => testSet.IsConnected);

        Assert.Equal((TestSetType.Cmc356, "AB123", "L.2.68.0007", NetBoardVersion.NET2, true),
            (testSet.TestSetType, testSet.SerialNumber, testSet.FirmwareVersion, testSet.NetBoardVersion, testSet.IsFirmwareCompatible));

        // Velteto.CmcSwift.Presentation connects and associates on the host (UI) thread, where the test set raises its events.
        await host.DispatchAsync(() => testSet.ConnectAsync());
        await Until(() => testSet.IsOnline && testSet.IsAssociatedToThisClient.HasValue);
        Assert.False(testSet.IsAssociatedToThisClient);

        // The request waits until the device's operator accepts it.
        Task? associate = null;
        await host.DispatchAsync(() => { associate = testSet.AssociateAsync(CancellationToken.None); });
        await Until(() => device.AcceptAssociation());
        await associate!.WaitAsync(timeout);
        await Until(() => testSet.IsAssociatedToThisClient == true);

        await host.DispatchAsync(testSet.Disconnect);
        await Until(() => !testSet.IsOnline);
    }

    [Fact]
    public async Task Device_of_a_model_the_mapper_does_not_know_is_ignored()
    {
        StartDevice("CMC999-NET2", "ZZ999");

        Assert.Empty(await DiscoverAsync("ZZ999"));
    }
}
