using System.Globalization;
using System.Threading.Tasks;

using JetBrains.Annotations;

namespace Velteto.CmcSwift.Applications.Services;

/// <summary>
/// Provides extension methods for the <see cref="IMessageService"/> interface.
/// </summary>
[PublicAPI]
public static class MessageServiceExtensions
{
    /// <summary>
    /// Displays an alert to the user with the specified title and message, using the current culture for formatting.
    /// </summary>
    /// <param name="service">
    /// The <see cref="IMessageService"/> instance to use for displaying the alert.
    /// </param>
    /// <param name="title">
    /// The title of the alert.
    /// </param>
    /// <param name="format">
    /// A composite format string.
    /// </param>
    /// <param name="arg">
    /// The object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="cancel">
    /// The text for the cancel button.
    /// </param>
    /// <returns>
    /// A task that represents the asynchronous operation.
    /// </returns>
    public static Task DisplayAlert(this IMessageService service, string title, string format, object? arg, string cancel)
        => service.DisplayAlert(title, string.Format(CultureInfo.CurrentCulture, format, arg), cancel);

    /// <summary>
    /// Displays an alert to the user with the specified title and message, using the current culture for formatting.
    /// </summary>
    /// <param name="service">
    /// The <see cref="IMessageService"/> instance to use for displaying the alert.
    /// </param>
    /// <param name="title">
    /// The title of the alert.
    /// </param>
    /// <param name="format">
    /// A composite format string.
    /// </param>
    /// <param name="arg0">
    /// The first object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="arg1">
    /// The second object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="cancel">
    /// The text for the cancel button.
    /// </param>
    /// <returns>
    /// A task that represents the asynchronous operation.
    /// </returns>
    public static Task DisplayAlert(this IMessageService service, string title, string format, object? arg0, object? arg1, string cancel)
        => service.DisplayAlert(title, string.Format(CultureInfo.CurrentCulture, format, arg0, arg1), cancel);

    /// <summary>
    /// Displays an alert to the user with the specified title and message, using the current culture for formatting,
    /// and awaits a response from the user.
    /// </summary>
    /// <param name="service">
    /// The <see cref="IMessageService"/> instance to use for displaying the alert.
    /// </param>
    /// <param name="title">
    /// The title of the alert.
    /// </param>
    /// <param name="format">
    /// A composite format string.
    /// </param>
    /// <param name="arg">
    /// The object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="accept">
    /// The text for the accept button.
    /// </param>
    /// <param name="cancel">
    /// The text for the cancel button.
    /// </param>
    /// <returns>
    /// A task whose result is <see langword="true"/> if the user clicks the <paramref name="accept"/> button;
    /// otherwise, <see langword="false"/> if the user clicks the <paramref name="cancel"/> button.
    /// </returns>
    public static Task<bool> DisplayAlert(this IMessageService service, string title, string format, object? arg, string accept, string cancel)
        => service.DisplayAlert(title, string.Format(CultureInfo.CurrentCulture, format, arg), accept, cancel);

    /// <summary>
    /// Displays an alert to the user with the specified title and message, using the current culture for formatting,
    /// and awaits a response from the user.
    /// </summary>
    /// <param name="service">
    /// The <see cref="IMessageService"/> instance to use for displaying the alert.
    /// </param>
    /// <param name="title">
    /// The title of the alert.
    /// </param>
    /// <param name="format">
    /// A composite format string.
    /// </param>
    /// <param name="arg0">
    /// The first object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="arg1">
    /// The second object to format using the specified <paramref name="format"/> string.
    /// </param>
    /// <param name="accept">
    /// The text for the accept button.
    /// </param>
    /// <param name="cancel">
    /// The text for the cancel button.
    /// </param>
    /// <returns>
    /// A task whose result is <see langword="true"/> if the user clicks the <paramref name="accept"/> button;
    /// otherwise, <see langword="false"/> if the user clicks the <paramref name="cancel"/> button.
    /// </returns>
    public static Task<bool> DisplayAlert(this IMessageService service, string title, string format, object? arg0, object? arg1, string accept, string cancel)
        => service.DisplayAlert(title, string.Format(CultureInfo.CurrentCulture, format, arg0, arg1), accept, cancel);
}
