using MauiHost;
using Microsoft.Maui.Controls.Internals;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.MauiSystem;
using Velteto.Maui.Controls;

namespace Velteto.CmcSwift.Tests.Screens;

/// <summary>
/// The host's part for the tests that run the program's screens: starts the app as the host does and runs code on the
/// stand-in dispatcher.
/// </summary>
internal static class AppHost
{
    public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// The app's own texts, to find what a screen or an alert shows.
    /// </summary>
    public static readonly System.Resources.ResourceManager Texts = new("Velteto.CmcSwift.Applications.Properties.Resources", typeof(IExecutionService).Assembly);

    /// <summary>
    /// Builds the app, creates its window as the host does and waits until the window shows its first page.
    /// </summary>
    public static async Task<(IServiceProvider Services, NavigationPage Shell)> StartApp()
    {
        var shown = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        HostEssentials.Install();
        var started = await OnHost(() =>
        {
            var mauiApp = MauiProgram.CreateMauiApp();
            var context = new MauiContext(mauiApp.Services);
            var application = mauiApp.Services.GetRequiredService<IApplication>();
            application.Handler = new HostApplicationHandler(context);
            var window = application.CreateWindow(new ActivationState(context));
            window.Handler = new HostWindowHandler(context);
            var shell = (NavigationPage)((Window)window).Page!;
            shell.Handler = new HostNavigationHandler(context);
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                {
                    shown.TrySetResult();
                }
            };
            window.Created();
            return (mauiApp.Services, shell);
        });
        await shown.Task.WaitAsync(Timeout);
        return started;
    }

    /// <summary>
    /// Ends the connection of the app, once it is started, as the user does.
    /// </summary>
    public static void Disconnect(IServiceProvider? app)
    {
        if (app != null)
        {
            OnHost(() => app.GetRequiredService<IExecutionService>().DisconnectCommand.Execute(null)).Wait(Timeout);
        }
    }

    /// <summary>
    /// Discovers the test sets and selects the one with the serial once it is found.
    /// </summary>
    public static async Task ChooseDiscovered(ITestSetService testSetService, string serial)
    {
        await OnHost(() => testSetService.StartDiscovery());
        await Until(() => testSetService.AvailableTestSets.Any(x => x.SerialNumber == serial));
        await OnHost(() =>
        {
            testSetService.SelectedTestSet = testSetService.AvailableTestSets.First(x => x.SerialNumber == serial);
            testSetService.StopDiscovery();
        });
    }

    /// <summary>
    /// Taps the button of the list on the shown page whose test set has the serial, once the list shows it.
    /// </summary>
    public static async Task TapTestSet(NavigationPage shell, string serial)
    {
        OButton? button = null;
        await Until(() => (button = shell.CurrentPage.GetVisualTreeDescendants().OfType<OButton>()
            .FirstOrDefault(x => x.GetVisualTreeDescendants().OfType<Label>().Any(y => y.AutomationId == "TestSetSerialNo" && y.Text == serial))) != null);
        await OnHost(() => button!.Command.Execute(button.CommandParameter));
    }

    public static async Task Until(Func<bool> condition)
    {
        using var cancel = new CancellationTokenSource(Timeout);
        while (!await OnHost(condition))
        {
            await Task.Delay(50, cancel.Token);
        }
    }

    public static T Find<T>(Page page, string automationId) where T : VisualElement =>
        page.GetVisualTreeDescendants().OfType<T>().First(x => x.AutomationId == automationId);

    public static Task<T> OnHost<T>(Func<T> func) => HostDispatcher.Start().DispatchAsync(func);

    public static Task OnHost(Action action) => HostDispatcher.Start().DispatchAsync(action);
}
