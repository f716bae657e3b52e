/*
 * Composes report-issue and feedback emails from the domain root. ComposeEmailCore takes the
 * address, subject, test set, an optional body and optional attachments.
 */
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;

namespace Velteto.CmcSwift.Applications.Services;

public interface IFeedbackService
{
    Task ComposeReportIssueEmail(DomainRoot root);

    Task ComposeFeedbackEmail(DomainRoot root);

    Task ComposeEmailCore(string email, string subject, TestSet testSet, string body = "", IReadOnlyList<string>? attachments = null);
}
