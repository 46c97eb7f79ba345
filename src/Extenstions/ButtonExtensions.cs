/*
 * Sets a UIElement's cursor through reflection, because ProtectedCursor is protected and can't be
 * set from outside the element; any InvokeMember exception reaches the caller.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;

namespace LantaVia.Extenstions;

public static class ButtonExtensions
{
    public static void ChangeCursor(this UIElement uiElement, InputCursor cursor)
    {
        Type? type = typeof(UIElement);
        type.InvokeMember("ProtectedCursor", System.Reflection.BindingFlags.SetProperty
            | System.Reflection.BindingFlags.Instance
            | System.Reflection.BindingFlags.Public
            | System.Reflection.BindingFlags.NonPublic, null, uiElement, new object[] { cursor });
    }
}
