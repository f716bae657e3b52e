/*
 * Binary outputs view with a two-button alert that yields a bool.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

public interface IBinaryOutputsView : IView
{
    Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
}
