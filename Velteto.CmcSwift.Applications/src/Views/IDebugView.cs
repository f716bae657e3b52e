using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Developer page with debug settings and the Bluetooth scan.
/// </summary>
public interface IDebugView : IView
{
}
