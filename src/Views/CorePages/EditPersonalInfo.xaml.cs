/*
 * The edit-profile page binds to its view model and lets the view model load its data each time
 * the page is navigated to.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class EditPersonalInfo : ContentPage
{
    private readonly EditPersonalInfoViewModel viewModel;

    public EditPersonalInfo(EditPersonalInfoViewModel viewModel)
    {
        InitializeComponent();
        this.viewModel = viewModel;
        BindingContext = viewModel;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        viewModel.OnNavigatedTo();
    }
}
