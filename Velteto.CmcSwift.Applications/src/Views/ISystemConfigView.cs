using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Combines and splits analog output systems.
/// </summary>
public interface ISystemConfigView : IView
{
}
