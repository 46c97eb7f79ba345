/*
 * Hosts the chat page: after the page loads it asks the view model to set up chat URLs, then shows
 * a web view at the container's external URL or a placeholder instead. Leaving the page detaches
 * the load handler, and arriving locks the shell flyout.
 */
using LantaVia.CustomViews;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class Chat : ContentPage
{
    private ChatViewModel viewModel;
    private IUserInfoContainer infoContainer;
    public Chat(ChatViewModel viewModel, IUserInfoContainer infoContainer)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        this.infoContainer = infoContainer;
        BindingContext = viewModel;
        Loaded += Chat_Loaded;
    }

    protected override void OnNavigatingFrom(NavigatingFromEventArgs args)
    {
        // Detaching here keeps a later Loaded event on this instance from starting another fetch.
        Loaded -= Chat_Loaded;
        base.OnNavigatingFrom(args);
    }

    /// <summary>
    /// This handler is async void so the Loaded event can await the fetch. Every exception is
    /// caught inside FetchExternalAtAsync, so none escape to the event.
    /// </summary>
    private async void Chat_Loaded(object sender, EventArgs e)
    {
        await FetchExternalAtAsync(viewModel, infoContainer);
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;
        base.OnNavigatedTo(args);
    }

    private async Task FetchExternalAtAsync(ChatViewModel viewModel, IUserInfoContainer infoContainer)
    {
        try
        {
            // A false result and any exception both end the same way, with the web view hidden and
            // the placeholder shown.
            var externalTokenFetchStatus = await viewModel.SetupChatUrls();
            if (externalTokenFetchStatus)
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
