/*
 * Analog output configuration view with an action sheet and a call that refreshes tuple
 * visibility.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

public interface IConfigureAnalogOutputsView : IView
{
    Task<string?> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);

    void UpdateTuplesVisibility();
}
