// Stand-in for the handler that the platform gives the app's window, and for the phone's dialogs: its MauiContext hands
// MAUI the alerts, action sheets and prompts that the app's pages request, as the phone shows them; each waits in Shown until it
// is answered (the user's tap: a test's own SetResult).
using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HostWindowHandler : ElementHandler<IWindow, object>
{
    public HostWindowHandler(IMauiContext context) : base(new PropertyMapper<IWindow>())
    {
        SetMauiContext(new MauiContext(new HostDialogs(context.Services)));
    }

    /// <summary>The dialogs shown (AlertArguments, ActionSheetArguments, PromptArguments), oldest first.</summary>
    public static ConcurrentQueue<object> Shown { get; } = new();

    protected override object CreatePlatformElement() => new object();

    /// <summary>
    /// The app's services, and the dialogs under the keys through which MAUI asks a platform for them.
    /// </summary>
    private sealed class HostDialogs(IServiceProvider services) : IKeyedServiceProvider
    {
        public object? GetService(Type serviceType) => services.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => new Func<Page, AlertArguments, Task<bool>>((_, alert) => Show(alert, alert.Result.Task)),
            "Microsoft.Maui.Controls.DisplayActionSheet" => new Func<Page, ActionSheetArguments, Task<string>>((_, sheet) => Show(sheet, sheet.Result.Task)),
            "Microsoft.Maui.Controls.DisplayPrompt" => new Func<Page, PromptArguments, Task<string>>((_, prompt) => Show(prompt, prompt.Result.Task)),
            _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey),
        };

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} under {serviceKey}.");

        private static Task<T> Show<T>(object dialog, Task<T> answer)
        {
            Shown.Enqueue(dialog);
            return answer;
        }
    }
}
