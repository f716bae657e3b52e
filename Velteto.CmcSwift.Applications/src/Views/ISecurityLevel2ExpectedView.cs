using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Shown when the test set expects security level 2.
/// </summary>
public interface ISecurityLevel2ExpectedView : IView
{
}
