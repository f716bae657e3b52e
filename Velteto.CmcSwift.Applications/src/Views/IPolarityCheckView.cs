using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Polarity check page.
/// </summary>
public interface IPolarityCheckView : IView
{
}
