/*
 * Reusable view that forwards its inner download click to subscribers.
 */
namespace LantaVia.CustomViews;

public partial class PartialDownloadButton : ContentView
{
    public event EventHandler DownloadClicked;

    public PartialDownloadButton()
    {
        InitializeComponent();
    }

    private void DonwloadItemClicked(object sender, EventArgs e)
    {
        // Forwards the inner sender unchanged and does nothing when nothing has subscribed.
        DownloadClicked?.Invoke(sender, e);
    }
}
