/*
 * Creates the live classes tab view, a fresh TabbedLiveClasses on each call, with its binding
 * context tied to an ancestor's view model.
 */
using LantaVia.Views.CorePages.CourseDetails.TabbedDetails;
using LantaVia.ViewModels;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : ContentPage
{
    // Template for the live classes tab, bound to the enclosing course view model
    private sealed class LiveClassesTemplate
    {
        public LiveClassesTemplate() { }

        internal object LoadDataTemplate()
        {
            var liveClasses = new TabbedLiveClasses();
            // Path "." hands over the found CourseDetailsViewModel itself; it resolves only once
            // the view sits under an element whose BindingContext has that type.
            liveClasses.SetBinding(
                BindableObject.BindingContextProperty,
                new Binding(
                    ".",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(CourseDetailsViewModel))));
            return liveClasses;
        }
    }
}
