/*
 * Code-behind for a XAML content view that re-raises its delete and play taps as public events,
 * passing along the original sender and tap arguments.
 */
namespace LantaVia.Templates;

public partial class VideoTemplate : ContentView
{
    public event EventHandler DeleteClickEvent;
    public event EventHandler PlayClickEvent;
    public VideoTemplate()
	{
		InitializeComponent();		
    }
    private void OnDeleteButtonClicked(object sender,TappedEventArgs e)
    {
        // With no subscriber attached, the null-conditional invoke makes the tap do nothing.
        DeleteClickEvent?.Invoke(sender, e);
    }
    private void OnPlayButtonClicked(object sender, TappedEventArgs e)
    {
        PlayClickEvent?.Invoke(sender, e);
    }

}
