// Stand-in for the Windows App SDK / WinUI 3 types the app names: the native window, its handle
// and id, AppWindow with its presenter, cursors, RectInt32, and the MAUI lifecycle hook
// AddWindows(...).OnWindowCreated. There is no native window here: the host (Host.cs) creates one
// Microsoft.UI.Xaml.Window per MAUI window; sizing and maximizing it change nothing.
using Microsoft.Maui.LifecycleEvents;

namespace Windows.Graphics
{
    public struct RectInt32
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}

namespace Microsoft.UI
{
    public readonly record struct WindowId(ulong Value);

    public static class Win32Interop
    {
        public static WindowId GetWindowIdFromWindow(IntPtr hwnd) => new((ulong)hwnd);
    }
}

namespace Microsoft.UI.Input
{
    public enum InputSystemCursorShape
    {
        Arrow,
    }

    public class InputCursor
    {
    }

    public sealed class InputSystemCursor : InputCursor
    {
        /// <summary>
        /// The shape is ignored in this stub and every call gives a new cursor with no shape,
        /// unlike WinUI, which returns the system cursor of the given shape.
        /// </summary>
        public static InputSystemCursor Create(InputSystemCursorShape shape) => new();
    }
}

namespace Microsoft.UI.Xaml
{
    public class UIElement
    {
        /// <summary>The cursor shown over the element (WinUI keeps it protected).</summary>
        protected Microsoft.UI.Input.InputCursor? ProtectedCursor { get; set; }
    }

    public sealed class WindowEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>The native window of one MAUI window; Close raises Closed.</summary>
    public class Window
    {
        private static readonly Dictionary<IntPtr, Window> windows = new();
        private static long nextHandle = 0x10000;

        public Window()
        {
            Handle = (IntPtr)Interlocked.Increment(ref nextHandle);
            lock (windows)
                windows[Handle] = this;
            AppWindow = new Microsoft.UI.Windowing.AppWindow(new Microsoft.UI.WindowId((ulong)Handle));
        }

        internal IntPtr Handle { get; }

        public string Title { get; set; } = "";

        public Microsoft.UI.Windowing.AppWindow AppWindow { get; }

        public event EventHandler<WindowEventArgs>? Closed;

        /// <summary>
        /// In this stub Close only raises Closed and never reads Handled, whereas WinUI keeps the
        /// window open when a handler sets Handled.
        /// </summary>
        public void Close() => Closed?.Invoke(this, new WindowEventArgs());

        internal static Window? FromHandle(IntPtr handle)
        {
            lock (windows)
                return windows.GetValueOrDefault(handle);
        }
    }
}

namespace Microsoft.UI.Windowing
{
    public class AppWindowPresenter
    {
    }

    public sealed class OverlappedPresenter : AppWindowPresenter
    {
        public bool IsResizable { get; set; } = true;

        /// <summary>
        /// Does nothing here, unlike WinUI, which maximizes the window.
        /// </summary>
        public void Maximize()
        {
        }
    }

    public sealed class AppWindow
    {
        internal AppWindow(WindowId id) => Id = id;

        public WindowId Id { get; }

        public AppWindowPresenter Presenter { get; set; } = new OverlappedPresenter();

        /// <summary>
        /// The rectangle is ignored in this stub; WinUI moves and resizes the window to it.
        /// </summary>
        public void MoveAndResize(Windows.Graphics.RectInt32 rect)
        {
        }

        public static AppWindow? GetFromWindowId(WindowId id) =>
            Microsoft.UI.Xaml.Window.FromHandle((IntPtr)id.Value)?.AppWindow;
    }
}

namespace WinRT.Interop
{
    public static class WindowNative
    {
        public static IntPtr GetWindowHandle(object target) =>
            target is Microsoft.UI.Xaml.Window window ? window.Handle : IntPtr.Zero;
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public static class WindowsLifecycle
    {
        public delegate void OnWindowCreated(Microsoft.UI.Xaml.Window window);
    }

    public interface IWindowsLifecycleBuilder : ILifecycleBuilder
    {
    }

    public static class WindowsLifecycleExtensions
    {
        public static ILifecycleBuilder AddWindows(this ILifecycleBuilder builder, Action<IWindowsLifecycleBuilder> configureDelegate)
        {
            configureDelegate(new WindowsLifecycleBuilder(builder));
            return builder;
        }

        public static IWindowsLifecycleBuilder OnWindowCreated(this IWindowsLifecycleBuilder lifecycle, WindowsLifecycle.OnWindowCreated del)
        {
            lifecycle.AddEvent(nameof(WindowsLifecycle.OnWindowCreated), del);
            return lifecycle;
        }

        private sealed class WindowsLifecycleBuilder(ILifecycleBuilder inner) : IWindowsLifecycleBuilder
        {
            public void AddEvent<TDelegate>(string eventName, TDelegate action) where TDelegate : Delegate =>
                inner.AddEvent(eventName, action);
        }
    }
}
