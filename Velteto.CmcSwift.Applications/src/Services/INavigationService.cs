/*
 * Navigates to view models and back asynchronously, and reports finished navigations through
 * NavigationCompleted.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.ViewModels;

namespace Velteto.CmcSwift.Applications.Services;

public interface INavigationService
{
    event EventHandler<NavigationCompletedEventArgs>? NavigationCompleted;

    Task Navigate(IViewModelCore viewModel);

    Task NavigateBack();
}
