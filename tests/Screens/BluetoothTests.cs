using Android.Bluetooth;
using Android.Net.Nsd;
using CmcDevice;
using MauiHost;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.MauiSystem;
using Xunit;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// A Bluetooth test set from the program's start: the stand-in device's Bluetooth side, found by the Android
/// Bluetooth stand-in through its devices file.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class BluetoothTests : IDisposable
{
    private static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-bluetooth").FullName;
    private readonly string devices = Path.GetTempFileName();
    private readonly DeviceServer device = new(0);
    private readonly BluetoothServer bluetooth;
    private IServiceProvider app = null!;
    private NavigationPage shell = null!;

    public BluetoothTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
        Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, null);
        Environment.SetEnvironmentVariable(BluetoothAdapter.DevicesVariable, devices);
        device.Start();
        bluetooth = new BluetoothServer(device, 0);
        bluetooth.Start();
    }

    public void Dispose()
    {
        if (app != null)
        {
            OnHost(() => { app.GetRequiredService<IExecutionService>().DisconnectCommand.Execute(null); return 0; }).Wait(timeout);
        }
        bluetooth.Dispose();
        device.Dispose();
        File.Delete(devices);
        if (Environment.GetEnvironmentVariable("KEEPDATA") == null) Directory.Delete(dataFolder, true); else Console.Error.WriteLine("DATA " + dataFolder);
    }

    private sealed class ExecutionPage : ContentPage, IExecutionAware
    {
    }

    [Fact]
    public async Task Spike()
    {
        await Start();
        var bt = app.GetRequiredService<IBluetoothService>();
        var found = new List<BluetoothTestSet>();
        await bt.Scan(x => { lock (found) found.Add(x); });
        var testSet = Assert.Single(found);
        await bt.Connect(testSet);

        var testSetService = app.GetRequiredService<ITestSetService>();
        await Until(() => testSetService.AvailableTestSets.Any(x => x.SerialNumber == device.State.SerialNumber));
        await OnHost(() =>
        {
            testSetService.SelectedTestSet = testSetService.AvailableTestSets.First(x => x.SerialNumber == device.State.SerialNumber);
            return ((IShellView)shell).Navigate(new ExecutionPage());
        });
        await OnHost(() => { app.GetRequiredService<IExecutionService>().ConnectAndObserveCommand.Execute(null); return 0; });
        await Until(() => device.AcceptAssociation());
        await Until(() => testSetService.IsConnected && shell.CurrentPage is ExecutionPage);
        bluetooth.Dispose();
        await Until(() => !testSetService.IsConnected);
        var root = testSetService.Root!;
        await Task.Delay(1500); foreach (var e in root.TestResult.EventList) Console.Error.WriteLine($"EVENT {e.EventItemType} {e.Name} {e.Value}");
    }

    private async Task Start()
    {
        var shown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        await OnHost(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var window = mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(new MauiContext(mauiApp.Services)));
            shell = (NavigationPage)((Window)window).Page!;
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                {
                    shown.TrySetResult();
                }
            };
            window.Created();
            app = mauiApp.Services;
            return 0;
        });
        await shown.Task.WaitAsync(timeout);
    }

    private static async Task Until(Func<bool> condition)
    {
        using var cancel = new CancellationTokenSource(timeout);
        while (!await OnHost(condition))
        {
            await Task.Delay(50, cancel.Token);
        }
    }

    private static Task<T> OnHost<T>(Func<T> func) => HostDispatcher.Start().DispatchAsync(func);
}
