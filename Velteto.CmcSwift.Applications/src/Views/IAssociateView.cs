using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Shown while the test set waits for the user to confirm the association.
/// </summary>
public interface IAssociateView : IView
{
}
