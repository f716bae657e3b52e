/*
 * Shell view that navigates to pages and back, and reports completed navigation through an event.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Applications.Views;

public interface IShellView : IView
{
    event EventHandler<NavigationCompletedEventArgs>? NavigationCompleted;

    Task Navigate(object page);

    Task NavigateBack();
}
