using Android.Bluetooth;
using Android.Net.Nsd;
using CmcDevice;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.WelvaVio.OMBlue;
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// From the program's start with only the stand-in device's Bluetooth side in range (its line in the Bluetooth
/// stand-in's devices file): the debug page finds and connects it, then the user chooses and connects it.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class BluetoothTests : IDisposable
{
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-bluetooth").FullName;
    private readonly string devices = Path.GetTempFileName();
    // CMEP on a free port, not advertised: the app can reach the device over Bluetooth only.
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
        Disconnect(app);
        bluetooth.Dispose();
        device.Dispose();
        File.Delete(devices);
        Directory.Delete(dataFolder, true);
    }

    private ITestSetService TestSetService => app.GetRequiredService<ITestSetService>();

    [Fact]
    public async Task Chosen_after_the_debug_page_connected_it_it_goes_online_over_OMBlue()
    {
        await ConnectChosen();

        var stats = (OMBlueStats)app.GetRequiredService<IBluetoothService>().Stats!;
        Assert.True(stats.TotalPackagesReceived > 0);
        Assert.StartsWith("[Bluetooth] ", TestSetService.SelectedTestSet.Name);
    }

    [Fact]
    public async Task A_link_the_device_closes_ends_the_connection_and_the_test_set_is_no_longer_available()
    {
        await ConnectChosen();

        bluetooth.Dispose();

        await Until(() => !TestSetService.IsConnected);
        Assert.False(TestSetService.SelectedTestSet.IsAvailable);
    }

    /// <summary>
    /// Starts the program; About, Debug Settings: scan and connect the device; then the choose-test-set page: taps
    /// it; connects from the test page, which keeps the connection, and the device's operator accepts the association.
    /// </summary>
    private async Task ConnectChosen()
    {
        (app, shell) = await StartApp();
        var start = app.GetRequiredService<StartPageViewModel>();

        await OnHost(() => start.AboutPageCommand.Execute(null));
        await Until(() => shell.CurrentPage is IAboutView);
        await OnHost(() => ((AboutViewModel)shell.CurrentPage.BindingContext).ShowDebugPageCommand.Execute(null));
        await Until(() => shell.CurrentPage is IDebugView);
        var debug = await OnHost(() => (DebugViewModel)shell.CurrentPage.BindingContext);
        await OnHost(() => debug.BluetoothScanCommand.Execute(null));
        await Until(() => debug.BluetoothStatus == "Scan stopped");
        Assert.Equal(bluetooth.Address, Assert.Single(debug.BluetoothTestSets).Identifier);
        await OnHost(() => debug.BluetoothConnectCommand.Execute(null));
        await Until(() => debug.BluetoothConnectStatus.StartsWith("Connected with"));

        await OnHost(() => start.ChooseTestSetCommand.Execute(null));
        await TapTestSet(shell, device.State.SerialNumber);

        await OnHost(() => start.TestPageCommand.Execute(null));
        await Until(() => shell.CurrentPage is ITestView);
        await OnHost(() => app.GetRequiredService<IExecutionService>().ConnectAndObserveCommand.Execute(null));
        await Until(() => device.AcceptAssociation());
        await Until(() => TestSetService.IsConnected && shell.CurrentPage is ITestView);
    }
}
