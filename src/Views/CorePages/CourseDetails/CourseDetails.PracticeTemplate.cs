using Microsoft.Maui.Controls;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

namespace LantaVia.Views.CorePages.CourseDetails
{
    public partial class CourseDetails
    {
        /// <summary>
        /// Template for the practice test tab. The page takes the course details
        /// view model of its nearest ancestor as its binding context.
        /// </summary>
        private DataTemplate CreateMainTestPracticeTemplate()
        {
            return new DataTemplate(() =>
            {
                var practicePage = new MainTestPractice();

                // Resolves only once the page is in the visual tree, taking the first ancestor
                // whose binding context is a CourseDetailsViewModel.
                var viewModelSource = new RelativeBindingSource(
                    RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(CourseDetailsViewModel));

                // Path "." binds the whole view model, so the page shares the course's state.
                practicePage.SetBinding(
                    BindableObject.BindingContextProperty,
                    new Binding(".", source: viewModelSource));

                return practicePage;
            });
        }
    }
}
