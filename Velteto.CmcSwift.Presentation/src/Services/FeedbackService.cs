/*
 * Builds pre-filled e-mails to the support address. Both public methods pass the stored test set
 * and resource texts to ComposeEmailCore. That method appends app, test set and device details to
 * the body and asks the system service to open the mail composer. If that fails, the error is
 * logged and the user sees an alert instead of an exception.
 */
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Presentation.Properties;

namespace Velteto.CmcSwift.Presentation.Services;

/// <summary>
/// Prefills e-mails to the support with the app, test set and phone details; an issue report
/// also carries the log file and the stored configuration.
/// </summary>
internal sealed class FeedbackService : IFeedbackService
{
    /// <summary>
    /// The one recipient used by both kinds of e-mail.
    /// </summary>
    private const string supportEmail = "support@vendor.example";

    private readonly ISystemService systemService;
    private readonly IMessageService messageService;
    private readonly IAppInfoService appInfoService;
    private readonly IDataService dataService;

    public FeedbackService(ISystemService systemService, IMessageService messageService,
        IAppInfoService appInfoService, IDataService dataService)
    {
        this.systemService = systemService;
        this.messageService = messageService;
        this.appInfoService = appInfoService;
        this.dataService = dataService;
    }

    public Task ComposeReportIssueEmail(DomainRoot root)
    {
        // Only files that exist are attached. With no saved data file only the log goes along;
        // with neither file the array is empty.
        var attachments = new[] { AppInfoService.LogFileName, dataService.FileName }.Where(File.Exists).ToArray();
        return ComposeEmailCore(supportEmail, Resources.ReportIssueEmailSubject, root.TestSetConfig.TestSet,
            Resources.ReportIssueEmailBody, attachments);
    }

    public Task ComposeFeedbackEmail(DomainRoot root)
    {
        // No attachments here; the null default becomes an empty array when the mail is composed.
        return ComposeEmailCore(supportEmail, Resources.FeedbackEmailSubject, root.TestSetConfig.TestSet,
            Resources.FeedbackEmailBody);
    }

    public async Task ComposeEmailCore(string email, string subject, TestSet testSet, string body = "",
        IReadOnlyList<string>? attachments = null)
    {
        // After the body come an empty line and three lines: app name and version, test set type
        // and serial number, and phone maker, model, platform and OS version. With an empty body
        // the text starts with the blank lines.
        body += $"{Environment.NewLine}{Environment.NewLine}{appInfoService.AppName} {appInfoService.VersionString}"
            + $"{Environment.NewLine}{testSet.TestSetType} {testSet.SerialNumber}"
            + $"{Environment.NewLine}{DeviceInfo.Current.Manufacturer} {DeviceInfo.Current.Model} {DeviceInfo.Current.Platform} {DeviceInfo.Current.VersionString}";
        try
        {
            // A null attachment list is sent as an empty array.
            await systemService.ComposeEmail(email, subject, body, attachments?.ToArray() ?? []);
        }
        catch (Exception ex)
        {
            // Phones without a mail app cannot compose; the user is told so.
            Log.Default.TrackError(ex, "Could not compose e-mail");
            // The exception is not rethrown, so the returned task completes normally once the
            // alert is closed.
            await messageService.DisplayAlert(Resources.CreateMailErrorMessageTitle,
                Resources.CreateMailErrorMessageText, Resources.Ok);
        }
    }
}
