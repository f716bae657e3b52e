using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Technical support contacts.
/// </summary>
public interface ITechnicalSupportView : IView
{
}
