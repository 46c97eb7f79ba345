/*
 * Markup-only button view that exposes no click event to subscribers.
 */
namespace LantaVia.CustomViews;

public partial class PrimaryButton : ContentView
{
    public PrimaryButton()
    {
        InitializeComponent();
    }
}
