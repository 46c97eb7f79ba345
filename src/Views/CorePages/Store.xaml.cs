/*
 * Once the page has loaded, it asks the view model to prepare the store link. It then shows a web
 * view pointed at the URL held by the user info container, or a placeholder if preparation fails
 * or throws. The Loaded handler is attached when the page appears and detached when it disappears.
 */
using Microsoft.Maui.Controls.Shapes;
using LantaVia.Utils;
using LantaVia.ViewModels;
using WebViewSource = Microsoft.Maui.Controls.WebViewSource;

namespace LantaVia.Views.CorePages;

public partial class Store : ContentPage
{
    readonly StoreViewModel viewModel;
    readonly IUserInfoContainer infoContainer;

    public Store(StoreViewModel viewModel, IUserInfoContainer infoContainer)
	{
		InitializeComponent();
		BindingContext = viewModel;
		this.viewModel = viewModel;
        this.infoContainer = infoContainer;
	}


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Subscribing here and unsubscribing in OnDisappearing keeps repeated appearances from
        // stacking handlers.
        Loaded += MainsTest_Loaded;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Loaded -= MainsTest_Loaded;
	}

    async void MainsTest_Loaded(object? sender, EventArgs e)
    {
        await FetchExternalAtAsync(viewModel, infoContainer);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Turns off the shell flyout while this page is shown.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }
    private async Task FetchExternalAtAsync(StoreViewModel viewModel, IUserInfoContainer infoContainer)
    {
        try
        {
            // The URL is read only after this returns true, and a false result or any exception
            // hides the web view.
            bool externalTokenFetchStatus = await viewModel.SetUrlInfo();
            if (externalTokenFetchStatus)
            {
                webview.Source = (WebViewSource)infoContainer.getExternalUrl();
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
