using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// List of the events recorded while connected.
/// </summary>
public interface IEventsView : IView
{
}
