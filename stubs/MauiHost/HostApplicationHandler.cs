// Stand-in for the application handler that the platform (Android's MauiApplication) gives the app: it carries the app's
// MauiContext, through which elements that have no handler of their own find the app's services (e.g. the animation
// manager that animations ask for). It has no platform view and maps no properties.
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HostApplicationHandler : ElementHandler<IApplication, object>
{
    public HostApplicationHandler(IMauiContext context) : base(new PropertyMapper<IApplication>())
    {
        SetMauiContext(context);
    }

    protected override object CreatePlatformElement() => new object();
}
