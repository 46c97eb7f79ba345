/*
 * Shows an external web page once the page loads, if the view model can fetch an external token
 * first. The Loaded handler is attached when the page appears and detached when it disappears. A
 * successful fetch points the web view at the container's external URL and shows it. A failed
 * fetch hides the web view and shows the placeholder.
 */
using System;
using System.Threading.Tasks;
using LantaVia.CustomViews;
using LantaVia.Utils;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class PrelimsTest
{
	private readonly PrelimsTestViewModel viewModel;
	private readonly IUserInfoContainer infoContainer;
	public PrelimsTest(PrelimsTestViewModel viewModel, IUserInfoContainer infoContainer)
	{
		InitializeComponent();
		BindingContext = viewModel;
		this.viewModel = viewModel;
		this.infoContainer = infoContainer;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Removed again in OnDisappearing, so repeated appearances never stack duplicate handlers.
		Loaded += PrelimsTest_Loaded;
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		Loaded -= PrelimsTest_Loaded;
	}

	private async void PrelimsTest_Loaded(object sender, EventArgs e)
	{
		await FetchExternalAtAsync(viewModel, infoContainer);
	}

	protected override void OnNavigatedTo(NavigatedToEventArgs args)
	{
		Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;
		base.OnNavigatedTo(args);
	}

	private async Task FetchExternalAtAsync(PrelimsTestViewModel viewModel, IUserInfoContainer infoContainer)
	{
		try
		{
			var externalTokenFetchStatus = await viewModel.FetchExternalToken();
			// Only one of the web view and placeholder is visible after either branch.
			if(externalTokenFetchStatus) {
					webview.Source = infoContainer.getExternalUrl();
					notingToLoad.IsVisible = false;
					webview.IsVisible = true;
			}
			else {
				webview.IsVisible = false;
				notingToLoad.IsVisible = true;
			}
				
		}
		catch (Exception)
		{
		}
	}

}
