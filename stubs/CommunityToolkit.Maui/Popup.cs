// Stand-in for CommunityToolkit.Maui v1 (not served): Popup and the Page extensions that show it.
// A popup shown is handed to PopupHost.Presenter (the platform host's part); Close ends it and
// completes ShowPopupAsync with the result.
using CommunityToolkit.Maui.Core;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Layouts")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]

namespace CommunityToolkit.Maui.Core
{
    public class PopupOpenedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// This stub's args carry nothing, so Closed handlers get no result; the toolkit's
    /// PopupClosedEventArgs has Result and WasDismissedByTappingOutsideOfPopup.
    /// </summary>
    public class PopupClosedEventArgs : EventArgs
    {
    }

    /// <summary>What the platform host supplies to show popups; set by the host at start.</summary>
    public static class PopupHost
    {
        public static Action<Page, Views.Popup>? Presenter { get; set; }
        public static Action<Views.Popup>? Dismissed { get; set; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));
        public static readonly BindableProperty CanBeDismissedByTappingOutsideOfPopupProperty =
            BindableProperty.Create(nameof(CanBeDismissedByTappingOutsideOfPopup), typeof(bool), typeof(Popup), true);

        private TaskCompletionSource<object?> result = new();

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public bool CanBeDismissedByTappingOutsideOfPopup
        {
            get => (bool)GetValue(CanBeDismissedByTappingOutsideOfPopupProperty);
            set => SetValue(CanBeDismissedByTappingOutsideOfPopupProperty, value);
        }

        private bool IsOpen { get; set; }

        public event EventHandler<PopupOpenedEventArgs>? Opened;
        public event EventHandler<PopupClosedEventArgs>? Closed;

        public void Close(object? result = null)
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            PopupHost.Dismissed?.Invoke(this);
            Closed?.Invoke(this, new PopupClosedEventArgs());
            this.result.TrySetResult(result);
        }

        internal Task<object?> Open(Page page)
        {
            if (!IsOpen)
            {
                result = new TaskCompletionSource<object?>();
                IsOpen = true;
                // With no Presenter set, nothing is shown in this stub, yet the popup counts as
                // open and its task waits for Close; the toolkit displays the popup on the page.
                PopupHost.Presenter?.Invoke(page, this);
                Opened?.Invoke(this, new PopupOpenedEventArgs());
            }
            return result.Task;
        }
    }

    public static class PopupExtensions
    {
        public static void ShowPopup<TPopup>(this Page page, TPopup popup) where TPopup : Popup => _ = popup.Open(page);

        public static Task<object?> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default)
            where TPopup : Popup => popup.Open(page);
    }
}
