/*
 * Code-behind for a page whose bindings resolve against the passed course-details view model,
 * which is also kept in a field.
 */
using LantaVia.ViewModels;
using Microsoft.Maui.Controls;


namespace LantaVia.Views.CorePages.Windows
{
    public partial class DownloadingWindow : ContentPage
    {
        CourseDetailsViewModel viewModel;
        public DownloadingWindow(CourseDetailsViewModel viewModel)
        {
            InitializeComponent();
       

            BindingContext = viewModel;

            this.viewModel = viewModel;
        }
    }
}
