/*
 * Code-behind for a Community Toolkit popup; its constructor builds the layout from compiled XAML.
 */
using CommunityToolkit.Maui.Views;

namespace LantaVia.Popups;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoadingPopup : Popup
{
	public LoadingPopup()
	{
		InitializeComponent();
	}
}
