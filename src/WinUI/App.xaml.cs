/*
 * WinUI application class that builds its app through MauiProgram.CreateMauiApp.
 */
using Microsoft.UI.Xaml;

namespace LantaVia.WinUI;

public partial class App
{
	public App()
	{
		InitializeComponent();
	}

	protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
