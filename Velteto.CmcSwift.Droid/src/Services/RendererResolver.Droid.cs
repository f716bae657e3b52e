/*
 * Looks up the Xamarin.Forms Android renderer attached to a visual element by passing the element
 * straight to Platform.GetRenderer.
 */
using Velteto.CmcSwift.Presentation.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velteto.CmcSwift.Droid.Services
{
    public class RendererResolver : IRendererResolver
    {
        public object? GetRenderer(VisualElement element)
        {
            return Platform.GetRenderer(element);
        }
    }
}
