/*
 * Re-raises a handled click as DeleteClicked, passing on the original sender and event arguments
 * unchanged.
 */
using CommunityToolkit.Maui;

namespace LantaVia.CustomViews;

public partial class DeleteButton : ContentView
{
    public event EventHandler DeleteClicked;

    public DeleteButton()
    {
        InitializeComponent();
    }

    private void OnDeleteButtonClicked(object sender, EventArgs e)
    {
        // Does nothing when no handler is subscribed.
        DeleteClicked?.Invoke(sender, e);
    }
}
