/*
 * Serves as the navigation service by forwarding to its shell view. Navigate initializes the
 * target view model before showing its view, NavigateBack delegates directly, and the view's
 * navigation-completed event is raised again with this object as sender.
 */
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class ShellViewModel : ViewModelCore<IShellView>, INavigationService
{
    public ShellViewModel(IShellView view) : base(view) => view.NavigationCompleted += OnNavigationCompleted;

    public event EventHandler<NavigationCompletedEventArgs>? NavigationCompleted;

    public Task Navigate(IViewModelCore viewModel)
    {
        viewModel.Initialize();
        return ViewCore.Navigate(viewModel.View);
    }

    public Task NavigateBack() => ViewCore.NavigateBack();

    private void OnNavigationCompleted(object? sender, NavigationCompletedEventArgs e) => NavigationCompleted?.Invoke(this, e);
}
