/*
 * Exposes a main view, a save action and app lifecycle callbacks.
 */
namespace Velteto.CmcSwift.Applications.Controllers;

public interface IAppController
{
    object MainView { get; }

    void Save();

    Task OnAppCreated();

    void OnAppStopped();

    void OnAppResumed();
}
