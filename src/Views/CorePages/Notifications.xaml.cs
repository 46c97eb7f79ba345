/*
 * The notifications page reloads its list each time it appears.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class Notifications : ContentPage
{
    private readonly NotificationsViewModel viewModel;

    public Notifications(NotificationsViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        BindingContext = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.GetNotifications();
    }

    private async void OnUnreadNotificationTapped(object sender, TappedEventArgs e)
    {
        // A tap marks the notification read only when its parameter is a string id; any other
        // parameter, null included, does nothing.
        if (e.Parameter is string id)
            await viewModel.MarkNotificationAsRead(id);
    }
}
