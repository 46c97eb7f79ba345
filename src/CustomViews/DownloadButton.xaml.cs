/*
 * Re-raises a handled click as DownloadClicked, passing on the original sender and event arguments
 * unchanged.
 */
using CommunityToolkit.Maui;

namespace LantaVia.CustomViews;

public partial class DownloadButton : ContentView
{
    public event EventHandler DownloadClicked;

    public DownloadButton()
    {
        InitializeComponent();
    }

    private void DonwloadItemClicked(object sender, EventArgs e)
    {
        // Does nothing when no handler is subscribed.
        DownloadClicked?.Invoke(sender, e);
    }
}
