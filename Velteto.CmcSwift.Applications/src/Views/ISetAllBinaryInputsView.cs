using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Applies one contact type and nominal voltage to all binary inputs.
/// </summary>
public interface ISetAllBinaryInputsView : IView
{
}
