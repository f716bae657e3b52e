/*
 * Shows alerts. The two-button overload reports whether accept was chosen.
 */
namespace Velteto.CmcSwift.Applications.Services;

public interface IMessageService
{
    Task DisplayAlert(string title, string message, string cancel);

    Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
}
