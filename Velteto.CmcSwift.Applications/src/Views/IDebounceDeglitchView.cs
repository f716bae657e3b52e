using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Debounce and deglitch times of the binary inputs.
/// </summary>
public interface IDebounceDeglitchView : IView
{
}
