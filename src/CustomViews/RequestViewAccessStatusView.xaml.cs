/*
 * Content view whose constructor only builds its XAML-declared layout through InitializeComponent.
 */
using CommunityToolkit.Maui.Markup;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.CustomViews;

public partial class RequestViewAccessStatusView : ContentView
{
	public RequestViewAccessStatusView()
	{
		InitializeComponent();
	}
}
