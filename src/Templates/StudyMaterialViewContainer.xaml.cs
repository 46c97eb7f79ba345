/*
 * Relays three tap handlers into public download, open and delete events, raising each with this
 * view as sender so a subscriber can tell which container was tapped.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Templates;

public partial class StudyMaterialViewContainer : ContentView
{
    public event EventHandler DownloadClicked;
    public event EventHandler DeleteClicked;
    public event EventHandler OpenClicked;
    public StudyMaterialViewContainer()
    {
        InitializeComponent();
    }

    private void OnDownloadButtonClicked(object sender, TappedEventArgs e)
    {
        // With no subscriber the null-conditional call does nothing; the tap's own event args pass
        // through unchanged.
        DownloadClicked?.Invoke(this, e);
    }
    private void OnOpenClicked(object sender, TappedEventArgs e)
    {
        OpenClicked?.Invoke(this, e);
    }

    private void OnDeleteButtonClicked(object sender, TappedEventArgs e)
    {
        DeleteClicked?.Invoke(this, e);
    }
}
