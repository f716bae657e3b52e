// Stand-in for the handler that the platform gives a navigation page: it renders nothing and finishes each navigation
// that the page requests at once, as the platform does once its views are shown, so MAUI completes the push or pop and
// raises Pushed and Popped. Each page it shows gets a handler that renders nothing, so that the page's dialogs reach
// the window's (HostWindowHandler).
using Microsoft.Maui.Handlers;

namespace MauiHost;

public sealed class HostNavigationHandler : ViewHandler<IStackNavigationView, object>
{
    private static readonly CommandMapper<IStackNavigationView, HostNavigationHandler> commands = new(ViewCommandMapper)
    {
        [nameof(IStackNavigation.RequestNavigation)] = (handler, view, request) =>
        {
            var stack = ((NavigationRequest)request!).NavigationStack;
            foreach (var page in stack.Where(x => x.Handler == null))
            {
                page.Handler = new PageHandler(handler.MauiContext!);
            }
            view.NavigationFinished(stack);
        },
    };

    public HostNavigationHandler(IMauiContext context) : base(new PropertyMapper<IStackNavigationView>(), commands)
    {
        SetMauiContext(context);
    }

    protected override object CreatePlatformView() => new object();

    private sealed class PageHandler : ViewHandler<IView, object>
    {
        public PageHandler(IMauiContext context) : base(new PropertyMapper<IView>())
        {
            SetMauiContext(context);
        }

        protected override object CreatePlatformView() => new object();
    }
}
