/*
 * Navigates back automatically once the test set service reports an association while the
 * associate view is visible. ViewAppearing subscribes to the service's property changes and
 * ViewDisappearing unsubscribes, so the two calls must be paired. Each trigger replaces the stored
 * navigation task so it can be awaited.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;

namespace Velteto.CmcSwift.Applications.ViewModels;

/// <summary>
/// Model to provide data which is relevant for Associate view
/// </summary>
public class AssociateViewModel : ViewModelCore<IAssociateView>
{
    private readonly INavigationService navigationService;

    /// <summary>
    /// Starts completed, so awaiting it before any association returns at once.
    /// </summary>
    internal Task AutoNavigateBackTask { get; private set; } = Task.CompletedTask;

    /// <param name="view">Associate view</param>
    /// <param name="navigationService">The navigation service.</param>
    public AssociateViewModel(IAssociateView view, INavigationService navigationService) : base(view, isSynchronized: false)
    {
        this.navigationService = navigationService;
    }

    /// <summary>
    /// Must be set at object creation, because the appear and disappear handlers use it without a
    /// null check.
    /// </summary>
    public required ITestSetService TestSetService { get; init; }

    public void ViewAppearing()
    {
        TestSetService.PropertyChanged += this.TestSetServiceOnPropertyChanged;
    }

    public void ViewDisappearing()
    {
        TestSetService.PropertyChanged -= this.TestSetServiceOnPropertyChanged;
    }

    private void TestSetServiceOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only a change of IsAssociated to a value other than false triggers navigation.
        if (e.PropertyName == nameof(TestSetService.IsAssociated) &&
            TestSetService.IsAssociated is not false)
        {
            // Replaces any earlier task; only the latest navigation is kept.
            AutoNavigateBackTask = this.navigationService.NavigateBack();
        }
    }
}
