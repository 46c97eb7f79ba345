/*
 * Walks up an element's Parent chain, at most 20 levels, and returns the first BindingContext of
 * type T. It returns null if the chain ends or the depth limit is reached first.
 */
namespace LantaVia.Extenstions;

public static class ViewExtensions
{
    public static T FindAncestorBindingContext<T>(this Element element, bool skipTabViews = true) where T : class
    {
        const int MaxParentDepth = 20;
        int depth = 0;

        var parent = element;
        while (parent is not null && depth < MaxParentDepth)
        {
            if (parent.BindingContext is T t) return t;

            if (skipTabViews && parent.GetType().Name.Contains("TabView"))
            {
                parent = parent.Parent;
                depth++;
            }
            else
            {
                parent = parent.Parent;
                depth++;
            }
        }

        return null;
    }
}
