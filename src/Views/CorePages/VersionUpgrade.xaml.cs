/*
 * Shows a page whose XAML bindings read from the injected version-control view model.
 */
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages;

public partial class VersionUpgrade : ContentPage
{
	public VersionUpgrade(VersionControlViewModel viewModel)
	{
        InitializeComponent();
        BindingContext = viewModel;
    }
}
