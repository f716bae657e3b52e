using System.Windows.Input;
using Android.Net.Nsd;
using CmcDevice;
using MauiHost;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.MauiSystem;
using Xunit;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// Choosing and connecting the stand-in device from the program's start, as the user does.
/// </summary>
[Collection(NsdManager.ServicesVariable)]
public sealed class ConnectTests : IDisposable
{
    private static readonly TimeSpan timeout = TimeSpan.FromSeconds(30);
    private readonly string dataFolder = Directory.CreateTempSubdirectory("cmcswift-connect").FullName;
    private readonly string services = Path.GetTempFileName();
    private readonly DeviceServer device = new();
    private IServiceProvider app = null!;
    private NavigationPage shell = null!;

    public ConnectTests()
    {
        Environment.SetEnvironmentVariable("CMCSWIFT_DATA", dataFolder);
        Environment.SetEnvironmentVariable(NsdManager.ServicesVariable, services);
    }

    public void Dispose()
    {
        if (app != null)
        {
            OnHost(() => { app.GetRequiredService<IExecutionService>().DisconnectCommand.Execute(null); return 0; }).Wait(timeout);
        }
        device.Dispose();
        File.Delete(services);
        if (Environment.GetEnvironmentVariable("KEEPDATA") == null) Directory.Delete(dataFolder, true); else Console.Error.WriteLine("DATA " + dataFolder);
    }

    /// <summary>
    /// A page that keeps the connection, as the test page does (not in the build yet).
    /// </summary>
    private sealed class ExecutionPage : ContentPage, IExecutionAware
    {
    }

    [Fact]
    public async Task Connect_shows_the_associate_page_until_the_device_accepts_and_an_input_change_arrives()
    {
        device.Start();
        await Start();
        var testSetService = app.GetRequiredService<ITestSetService>();
        await OnHost(() => testSetService.StartDiscovery());
        await Until(() => testSetService.AvailableTestSets.Any(x => x.SerialNumber == "AB123"));
        await OnHost(() =>
        {
            testSetService.SelectedTestSet = testSetService.AvailableTestSets.First(x => x.SerialNumber == "AB123");
            testSetService.StopDiscovery();
            return ((IShellView)shell).Navigate(new ExecutionPage());
        });

        await OnHost(() => { app.GetRequiredService<IExecutionService>().ConnectAndObserveCommand.Execute(null); return 0; });
        await Until(() => shell.CurrentPage is IAssociateView);
        await Until(() => device.AcceptAssociation());
        await Until(() => testSetService.IsConnected && shell.CurrentPage is ExecutionPage);

        device.SetInput(1, true);
        await Until(() => testSetService.Root!.SignalPool.BinaryInputSignals[0].IsClosed == true);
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
