/*
 * A content view that passes its own click out to the host page as RequestVideoClicked.
 */
namespace LantaVia.CustomViews;

public partial class RequestVideoAccess : ContentView
{
    public event EventHandler RequestVideoClicked;

    public RequestVideoAccess()
    {
        InitializeComponent();
    }

    private void OnRequestVideoAccessClicked(object sender, EventArgs e)
    {
        // Nothing happens if no handler is attached; the sender passed on is the clicked control,
        // not this view.
        RequestVideoClicked?.Invoke(sender, e);
    }

}
