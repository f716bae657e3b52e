/*
 * A visual tree element that can add and remove overlay views.
 */
using Microsoft.Maui;

namespace Velteto.Maui.Controls;

public interface IPageOverlay : IVisualTreeElement
{
    void AddOverlay(IView overlay);
    void RemoveOverlay(IView overlay);
}
