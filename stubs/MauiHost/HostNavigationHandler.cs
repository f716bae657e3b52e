// Stand-in for the handler that the platform gives a navigation page: it renders nothing and finishes each navigation
// that the page requests at once, as the platform does once its views are shown, so MAUI completes the push or pop and
// raises Pushed and Popped.
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HostNavigationHandler : ViewHandler<IStackNavigationView, object>
{
    private static readonly CommandMapper<IStackNavigationView, HostNavigationHandler> commands = new(ViewCommandMapper)
    {
        [nameof(IStackNavigation.RequestNavigation)] = (_, view, request) =>
            view.NavigationFinished(((NavigationRequest)request!).NavigationStack),
    };

    public HostNavigationHandler(IMauiContext context) : base(new PropertyMapper<IStackNavigationView>(), commands)
    {
        SetMauiContext(context);
    }

    protected override object CreatePlatformView() => new object();
}
