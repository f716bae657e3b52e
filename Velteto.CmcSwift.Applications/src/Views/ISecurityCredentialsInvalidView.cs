using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Asks for the password when the test set rejects the client credentials.
/// </summary>
public interface ISecurityCredentialsInvalidView : IView
{
}
