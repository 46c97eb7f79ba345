/*
 * Code-behind for a page whose content comes entirely from XAML.
 */
namespace LantaVia.Views.CorePages;

// XAML Views
public partial class ActivityHistory : ContentPage
{
    public ActivityHistory()
    {
        // Builds the XAML-declared controls; without it the page stays empty.
        InitializeComponent();
    }
}
