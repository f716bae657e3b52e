/*
 * Returns the elements of a given type under a visual element that are enabled, fully opaque and
 * visible. It walks the tree depth-first with an explicit stack and prunes hidden or translucent
 * branches.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Velteto.CmcSwift.Presentation.Controls;

public static class VisualTreeHelper {
  public static IReadOnlyList<T> GetVisibleChildren<T>(this VisualElement element)
    where T : VisualElement {
    // The root itself is yielded first, so it is included whenever it matches.
    return DepthFirstSearch(element)
                  .OfType<T>()
                  .Where(static x => x.IsEnabled &&
                                     x.Opacity >= 1.0 &&
                                     x.IsVisible)
                  .ToArray();
  }

  private static IEnumerable<IVisualTreeElement> DepthFirstSearch(IVisualTreeElement item) {
    var stack = new Stack<IVisualTreeElement>();
    stack.Push(item);

    while (stack.Count > 0) {
      var next = stack.Pop();

      yield return next;

      // Descendants of a hidden or partly transparent element are hidden too, so they are not walked.
      if (next is VisualElement visual && (!visual.IsVisible || visual.Opacity < 1.0)) {
        continue;
      }

      // Children are pushed in reverse so they pop in their original order.
      foreach (var child in next.GetVisualChildren().Reverse()) {
        stack.Push(child);
      }
    }
  }
}
