using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Help page for connecting a test set.
/// </summary>
public interface IConnectHelpView : IView
{
}
