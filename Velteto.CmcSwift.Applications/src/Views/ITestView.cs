using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Test page with two states, outputs and binary inputs and outputs.
/// </summary>
public interface ITestView : IView
{
}
