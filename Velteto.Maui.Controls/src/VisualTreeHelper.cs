/*
 * Extension helpers for walking the MAUI visual tree. They search upward for the nearest ancestor
 * of a type, optionally throwing when none exists, and downward through every element below one in
 * depth-first order.
 */
namespace Velteto.Maui.Controls;

internal static class VisualTreeHelper
{
    public static T GetParent<T>(this IVisualTreeElement element)
        where T : class, IVisualTreeElement
    {
        var parent = element.GetParentOrDefault<T>();

        if (parent == null)
        {
            throw new InvalidOperationException("Parent with responding type T not found for this element!");
        }

        return parent;
    }

    public static T? GetParentOrDefault<T>(this IVisualTreeElement element)
        where T : class, IVisualTreeElement
    {
        while (element != null)
        {
            // Starts with the parent, so the element itself never matches.
            element = element.GetVisualParent();

            if (element is T result)
            {
                return result;
            }
        }

        return null;
    }

    public static IEnumerable<T> GetDescendants<T>(this VisualElement element)
        where T : VisualElement
    {
        return DepthFirstSearch(element).OfType<T>();
    }

    private static IEnumerable<IVisualTreeElement> DepthFirstSearch(IVisualTreeElement item)
    {
        var stack = new Stack<IVisualTreeElement>();
        stack.Push(item);

        while (stack.Count > 0)
        {
            var next = stack.Pop();

            yield return next;

            // Children are pushed in reverse so they pop in their original order; the start
            // element is yielded first and is included in GetDescendants.
            foreach (var child in next.GetVisualChildren()
                                      .Reverse())
            {
                stack.Push(child);
            }
        }
    }
}
