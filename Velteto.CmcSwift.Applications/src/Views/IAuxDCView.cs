/*
 * AuxDC view with an action sheet that yields a nullable string.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

public interface IAuxDCView : IView
{
    Task<string?> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
}
