/*
 * Builds the settings page from its XAML and binds it to the view model passed in.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class Settings : ContentPage
{ 
	private SettingViewModel _viewModel;
    
    public Settings(SettingViewModel viewModel)
	{
		InitializeComponent();
		// Bindings declared in the XAML resolve against this view model.
		BindingContext = viewModel;
        _viewModel = viewModel;
	}
}
