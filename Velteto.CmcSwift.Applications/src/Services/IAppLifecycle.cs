/*
 * Raises events when the app is stopped and when it resumes.
 */
namespace Velteto.CmcSwift.Applications.Services;

public interface IAppLifecycle
{
    event EventHandler AppStopped;

    event EventHandler AppResumed;
}
