/*
 * Code-behind for a plain ContentView rather than a Popup, built from compiled XAML when
 * constructed.
 */
namespace LantaVia.Popups;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NoInternetDialog : ContentView
{
	public NoInternetDialog()
	{
		InitializeComponent();
	}
}
