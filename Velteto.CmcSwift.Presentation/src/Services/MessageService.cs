/*
 * Both alert overloads run on the page from GetPage and return that page's task. The two-button
 * overload gives true when the accept button is chosen.
 */
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Shows alerts on the page of the app's first window.
/// </summary>
internal sealed class MessageService : IMessageService
{
    public Task DisplayAlert(string title, string message, string cancel)
    {
        return GetPage().DisplayAlertAsync(title, message, cancel);
    }

    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
    {
        return GetPage().DisplayAlertAsync(title, message, accept, cancel);
    }

    private static Page GetPage()
    {
        // Throws when there is no application, no window or no page on the first window.
        return Application.Current?.Windows.FirstOrDefault()?.Page
            ?? throw new InvalidOperationException("No page is shown.");
    }
}
