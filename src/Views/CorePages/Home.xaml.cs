/*
 * Home page that binds to the injected view model, fetches dashboard and user data when the page
 * loads, and opens CourseDetails for a tapped course. The Loaded handler is attached in
 * OnAppearing and detached in OnDisappearing, so data is fetched only while the page is showing.
 * Both course tap handlers pass the tapped id under the "ItemId" key.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Popups;
using LantaVia.ViewModels;
using static Microsoft.Maui.Controls.VisualElement;

namespace LantaVia.Views.CorePages;
public partial class Home : ContentPage
{
    HomePageViewModel viewModel;
    readonly LoadingPopup LoadingPopup = new();
    bool IsPopupShown = false;
    

    public Home(HomePageViewModel viewModel)
    {
        InitializeComponent();

        this.viewModel = viewModel;

        BindingContext = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Pairs with the removal in OnDisappearing, so repeated appearances don't stack duplicate
        // handlers.
        Loaded += Home_Loaded;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Loaded -= Home_Loaded;
    }

    private async void Home_Loaded(object? sender, EventArgs e)
    {
        // Runs in sequence: user info is requested only after dashboard data finishes.
        await viewModel.GetDashboardData();
        await viewModel.GetUserInfo();
    }

    

    async void OnYourCorusesTapped(object? sender, TappedEventArgs e)
    {
        // Taps whose parameter isn't a string do nothing.
        if (e.Parameter is string)
        {
            var id = (string)e.Parameter;

            await Shell.Current.GoToAsync(nameof(CourseDetails), false,
                                     new Dictionary<string, object>
                                     {
                                { "ItemId",id}
                                     });
        }
    }

    async void OnPopularCorusesTapped(object? sender, TappedEventArgs e)
    {
        if (e.Parameter is string)
        {
            var id = (string)e.Parameter;

            await Shell.Current.GoToAsync(nameof(CourseDetails), false,
                                     new Dictionary<string, object>
                                     {
                                { "ItemId",id}
                                     });
        }
    }

    

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Keeps the flyout permanently shown while on this page.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Locked;
        base.OnNavigatedTo(args);
    }

    
}
