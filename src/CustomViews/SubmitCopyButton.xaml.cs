/*
 * Re-raises a tap on this view as its own SubmitCopyClicked event.
 */
namespace LantaVia.CustomViews;

public partial class SubmitCopyButton : ContentView
{
    public event EventHandler? SubmitCopyClicked;

    public SubmitCopyButton() { InitializeComponent(); }

    /// <summary>
    /// Sends this view, not the tapped element, as sender; does nothing without subscribers.
    /// </summary>
    void OnSubmitCopyClicked(object sender, TappedEventArgs e) { SubmitCopyClicked?.Invoke(this, e); }
}
