/*
 * A content view that relays a click handled in its markup to subscribers of its own event.
 */
using Microsoft.Maui.Graphics;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Templates;

public partial class StudyMaterialsNotDownloadingTemplate : ContentView
{
    public event EventHandler DownloadClickedEvent;
    public StudyMaterialsNotDownloadingTemplate()
    {
        InitializeComponent();
    }

    private void DonwloadItemClicked(object sender, EventArgs e)
    {
        // Passes the original sender and arguments through unchanged; with no subscribers the
        // click is ignored.
        DownloadClickedEvent?.Invoke(sender, e);
    }
}
