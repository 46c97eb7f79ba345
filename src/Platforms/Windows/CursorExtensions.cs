using LantaVia.Extenstions;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;

namespace LantaVia.Platforms.Windows;

public static class CursorExtensions
{
    public enum CursorIcon
    {
        Arrow,
    }

    /// <summary>Shows the cursor over the element's native view; nothing happens before it has one.</summary>
    public static void SetCustomCursor(this VisualElement visualElement, CursorIcon cursor, IMauiContext? mauiContext)
    {
        if (visualElement.Handler?.PlatformView is UIElement view)
            view.ChangeCursor(InputSystemCursor.Create(GetCursor(cursor)));
    }

    private static InputSystemCursorShape GetCursor(CursorIcon cursor) => InputSystemCursorShape.Arrow;
}
