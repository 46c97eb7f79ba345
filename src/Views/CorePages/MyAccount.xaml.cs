/*
 * Account page code-behind that binds the injected view model, turns off the Shell flyout when
 * navigated to, and reloads user info each time the page appears.
 */
namespace LantaVia.Views.CorePages;

using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyAccount : ContentPage
{
    /// <summary>
    /// Kept so OnAppearing can call the view model without casting BindingContext.
    /// </summary>
    private MyAccountViewModel viewModel;

    public MyAccount(MyAccountViewModel viewModel)
    {
        this.InitializeComponent();
        this.BindingContext = viewModel;
        this.viewModel = viewModel;

    }
    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // Sets the global Shell flyout; nothing here turns it back on.
        Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
        base.OnNavigatedTo(args);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, including returns from other pages.
        await this.viewModel.GetUserInfo();
    }
}
