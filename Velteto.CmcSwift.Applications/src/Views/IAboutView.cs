/*
 * About view that prompts for a debug mode password of at most maxLength characters.
 */
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

public interface IAboutView : IView
{
    Task<string?> ShowEnterDebugModePassword(string title, string message, string accept, string cancel, int maxLength);
}
