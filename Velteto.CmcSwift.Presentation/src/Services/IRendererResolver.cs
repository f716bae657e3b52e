/*
 * Maps a Xamarin.Forms VisualElement to a renderer, returned as object.
 */
using Xamarin.Forms;

namespace Velteto.CmcSwift.Presentation.Services
{
    public interface IRendererResolver
    {
        object GetRenderer(VisualElement element);
    }
}
