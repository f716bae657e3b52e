// The host's part that Android plays for the app, and no more: a main thread with MAUI's dispatcher, the phone's
// services, the app built by MauiProgram and given its application handler, its window created (which starts the app)
// with the handler of its navigation page, then the navigation stack printed once the start page is shown. The app keeps
// its data in the folder that CMCSWIFT_DATA names (default: CmcSwift in the user's local application data).
using MauiHost;
using Velteto.CmcSwift.MauiSystem;

if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CMCSWIFT_DATA")))
{
    Environment.SetEnvironmentVariable("CMCSWIFT_DATA",
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CmcSwift"));
}

var dispatcher = HostDispatcher.Start();
HostEssentials.Install();
var shown = new TaskCompletionSource<NavigationPage>(TaskCreationOptions.RunContinuationsAsynchronously);
IWindow? window = null;

await dispatcher.DispatchAsync(() =>
{
    var app = MauiProgram.CreateMauiApp();
    var application = app.Services.GetRequiredService<IApplication>();
    var context = new MauiContext(app.Services);
    application.Handler = new HostApplicationHandler(context);
    window = application.CreateWindow(new ActivationState(context));
    window.Handler = new HostWindowHandler(context);
    var shell = (NavigationPage)((Window)window).Page!;
    shell.Handler = new HostNavigationHandler(context);
    // The shell's first page stands only until the app shows its start page.
    shell.PropertyChanged += (_, e) =>
    {
        if (e.PropertyName == nameof(NavigationPage.CurrentPage))
        {
            shown.TrySetResult(shell);
        }
    };
    window.Created();
    window.Activated();
});

var navigation = await shown.Task.WaitAsync(TimeSpan.FromSeconds(60));
await dispatcher.DispatchAsync(() =>
{
    Console.WriteLine("Navigation stack:");
    foreach (var page in navigation.Navigation.NavigationStack)
    {
        Console.WriteLine($"  {page.Title} ({page.GetType().Name})");
    }

    // Leaving the app stores its data, as Android does when the app goes to the background.
    window!.Deactivated();
    window.Stopped();
});
