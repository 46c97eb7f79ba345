/*
 * Attaches a Cursor value to any bindable object and applies it to visual elements through
 * SetCustomCursor. If the element has no handler yet, applying waits until HandlerChanged fires,
 * because the call needs the handler's MauiContext. Non-visual objects only store the value.
 */
using Microsoft.Maui.Controls;
using static LantaVia.Platforms.Windows.CursorExtensions;

namespace LantaVia;

public class CursorBehavior
{
    static void CursorChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        if (bindable is VisualElement visualElement)
        {
            if (visualElement.Handler is not null)
            {
                visualElement.SetCustomCursor((CursorIcon)newvalue, visualElement.Handler.MauiContext);
            }
            else
            {
                // Unsubscribes itself after the first handler change, so a later handler swap does
                // not reapply the cursor.
                void OnHandlerChanged(object s, EventArgs e)
                {
                    visualElement.SetCustomCursor((CursorIcon)newvalue, visualElement.Handler?.MauiContext);
                    visualElement.HandlerChanged -= OnHandlerChanged;
                }

                visualElement.HandlerChanged += OnHandlerChanged;
            }
        }
    }

    /// <summary>
    /// The callback runs only when the value changes, so elements left at the Arrow default never
    /// reach SetCustomCursor.
    /// </summary>
    public static readonly BindableProperty CursorProperty =
        BindableProperty.CreateAttached("Cursor", typeof(CursorIcon), typeof(CursorBehavior), CursorIcon.Arrow, BindingMode.OneWay,  null, CursorChanged);

    public static CursorIcon GetCursor(BindableObject view)
    {
        return (CursorIcon)view.GetValue(CursorProperty);
    }

    public static void SetCursor(BindableObject view, CursorIcon value)
    {
        view.SetValue(CursorProperty, value);
    }
}
