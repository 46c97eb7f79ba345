/*
 * Hosts a web view that is filled once the view is loaded. On load, it asks the prelims test view
 * model to fetch an external token, then points the web view at the external address held in the
 * user info container. Dependencies are taken from the app's service provider instead of being
 * passed to the constructor. A false result or any exception hides the web view and shows the
 * empty-state element instead.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using LantaVia.ViewModels;
using LantaVia.Utils;
using CommunityToolkit.Maui;

namespace LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class TabbedPrelimsTest : ContentView
{

    private readonly PrelimsTestViewModel viewModel;
    private readonly IUserInfoContainer infoContainer;
	public TabbedPrelimsTest()
	{
		InitializeComponent();

        // Throws during construction if the app handler or MAUI context is not yet available.
        var services = App.Current?.Handler?.MauiContext?.Services ?? throw new InvalidOperationException("MauiContext services are not available.");
        viewModel = services.GetRequiredService<PrelimsTestViewModel>();
        infoContainer = services.GetRequiredService<IUserInfoContainer>();

        Loaded += PrelimsTest_Loaded;

    }

    private async void PrelimsTest_Loaded(object? sender, EventArgs e)
    {
        await FetchExternalAtAsync(viewModel, infoContainer);
    }

    private async Task FetchExternalAtAsync(PrelimsTestViewModel viewModel, IUserInfoContainer infoContainer)
    {
        try
        {
            var externalTokenFetchStatus = await viewModel.FetchExternalToken();
            if (externalTokenFetchStatus == true)
            {
                webview.Source = infoContainer.getExternalUrl();
                notingToLoad.IsVisible = false;
                webview.IsVisible = true;
            }
            else
            {
                webview.IsVisible = false;
                notingToLoad.IsVisible = true;
            }
        }
        catch (Exception)
        {
            webview.IsVisible = false;
            notingToLoad.IsVisible = true;
        }
    }
}
