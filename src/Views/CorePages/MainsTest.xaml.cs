/*
 * Page that shows an external site in a web view once a token fetch succeeds. Each time the page
 * appears it hooks its Loaded event, which calls FetchExternalAtAsync. That method asks the view
 * model for the token. On success it points the web view at the URL from the user info container,
 * and otherwise it shows a placeholder instead.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LantaVia.ViewModels;
using LantaVia.Utils;

namespace LantaVia.Views.CorePages;

public partial class MainsTest : ContentPage
{
    private readonly MainTestViewModel viewModel;
    private readonly IUserInfoContainer infoContainer;

	public MainsTest(MainTestViewModel viewModel, IUserInfoContainer infoContainer)
	{
		InitializeComponent();
		BindingContext = viewModel;

        this.viewModel = viewModel;
        this.infoContainer = infoContainer;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // This is paired with the removal in OnDisappearing, so the handler is attached once per
        // appearance rather than piling up across visits.
        this.Loaded += MainsTest_Loaded;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        this.Loaded -= MainsTest_Loaded;
    }

    // executed after MainsTest is loaded
    private async void MainsTest_Loaded(object sender, EventArgs e)
    {
        // load external website
        await FetchExternalAtAsync(viewModel, infoContainer);
    }

    // keep side toolbar locked open while this page is active
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;
        base.OnNavigatedTo(args);
    }

    // render token after token is fetched
    private async Task FetchExternalAtAsync(MainTestViewModel viewModel, IUserInfoContainer infoContainer) {
        try {
            // An empty string is passed as the argument. A true result shows the web view and a
            // false one shows the placeholder; an exception is caught below and leaves both views
            // as they were.
            if (await viewModel.FetchExternalToken("")) {
                webview.Source = infoContainer.getExternalUrl();
                notingToLoad.IsVisible = false;
                webview.IsVisible = true;
            } else {
                webview.IsVisible = false;
                notingToLoad.IsVisible = true;
            }
        } catch (Exception) {

        }
    }

}
