using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Third-party licenses.
/// </summary>
public interface ILicenseView : IView
{
}
