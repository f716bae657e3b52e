using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.Views;

/// <summary>
/// Developer page that shows the app's controls.
/// </summary>
public interface IControlGalleryView : IView
{
}
