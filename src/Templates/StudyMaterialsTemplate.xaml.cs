/*
 * A .NET MAUI view that relays its delete and play taps to subscribers through two events, passing
 * the tap's sender and arguments unchanged.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Templates;

public partial class StudyMaterialsTemplate : ContentView
{
    public event EventHandler DeleteClickEvent;
    public event EventHandler PlayClickEvent;

    public StudyMaterialsTemplate()
	{
		InitializeComponent();
	}

    private void OnDeleteButtonClicked(object sender, TappedEventArgs e)
    {
        // With no subscriber attached, the null-conditional invoke makes the tap do nothing
        // instead of throwing.
        DeleteClickEvent?.Invoke(sender, e);
    }

    private void OnPlayButtonClicked(object sender, TappedEventArgs e)
    {
        PlayClickEvent?.Invoke(sender, e);
    }
}
