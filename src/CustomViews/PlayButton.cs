/*
 * Reusable play view that re-raises its inner click as PlayClicked.
 */
namespace LantaVia.CustomViews;

public partial class PlayButton : ContentView
{
    public event EventHandler PlayClicked;

    public PlayButton()
    {
        InitializeComponent();
    }

    private void OnPlayButtonClicked(object sender, EventArgs e)
    {
        // The sender stays the inner control, not this view.
        PlayClicked?.Invoke(sender, e);
    }
}
