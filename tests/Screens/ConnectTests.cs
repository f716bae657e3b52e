using Android.Net.Nsd;
using MauiHost;
using Microsoft.Maui.Controls.Internals;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Xunit;
using static Velteto.CmcSwift.Tests.Screens.AppHost;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// From the program's start with the stand-in device advertised: the user chooses it on the choose-test-set page and
/// connects from the test page, which keeps the connection.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class ConnectTests() : AdvertisedDeviceTests("cmcswift-connect")
{
    [Fact]
    public async Task The_discovered_device_is_listed_with_its_serial_and_chosen_into_the_root()
    {
        await StartAndChoose();

        Assert.IsAssignableFrom<IChooseTestSetView>(shell.CurrentPage);
        Assert.Equal("AB123", TestSetService.Root!.TestSetConfig.TestSet.SerialNumber);
        Assert.False(TestSetService.Root.TestSetConfig.TestSet.IsPlaceholder);
    }

    [Fact]
    public async Task Connecting_shows_the_associate_page_until_the_device_accepts_and_disconnect_ends_the_session()
    {
        await StartAndChoose();
        await ConnectAndAssociate();

        await OnHost(() => Execution.DisconnectCommand.Execute(null));
        await Until(() => !TestSetService.IsConnected);
        Assert.Empty(device.State.Locks);
    }

    [Fact]
    public async Task An_input_changed_at_the_device_reaches_its_binary_input()
    {
        await StartAndChoose();
        await ConnectAndAssociate();

        device.SetInput(1, true);
        await Until(() => TestSetService.Root!.SignalPool.BinaryInputSignals[0].IsClosed == true);
    }

    [Fact]
    public async Task An_old_firmware_is_refused_with_the_message_for_it()
    {
        device.State.Firmware = "2.54.0026";
        await StartAndChoose();
        await OpenTestPage();

        await OnHost(() => Execution.ConnectAndObserveCommand.Execute(null));
        await Until(() => HostWindowHandler.Shown.OfType<AlertArguments>().Any(x => x.Title == Texts.GetString("IncompatibleFirmwareVersionTitle")));
        Assert.False(TestSetService.IsConnected);
        Assert.Empty(device.State.Locks);
    }

    /// <summary>
    /// Starts the program with the device advertised, opens the choose-test-set page from the start page and taps
    /// the device once the list shows its serial.
    /// </summary>
    private async Task StartAndChoose()
    {
        device.Start();
        (app, shell) = await StartApp();
        await OnHost(() => app.GetRequiredService<StartPageViewModel>().ChooseTestSetCommand.Execute(null));
        await TapTestSet(shell, "AB123");
    }

    /// <summary>
    /// Opens the test page, which keeps the connection, as the start page opens it.
    /// </summary>
    private async Task OpenTestPage()
    {
        await OnHost(() => app.GetRequiredService<StartPageViewModel>().TestPageCommand.Execute(null));
        await Until(() => shell.CurrentPage is ITestView);
    }

    private async Task ConnectAndAssociate()
    {
        await OpenTestPage();
        await OnHost(() => Execution.ConnectAndObserveCommand.Execute(null));

        await Until(() => shell.CurrentPage is IAssociateView);
        Assert.False(TestSetService.IsConnected);
        await Until(() => device.AcceptAssociation());
        await Until(() => TestSetService.IsConnected && shell.CurrentPage is ITestView);
        Assert.True(TestSetService.IsAssociated);
    }
}
