/*
 * Builds a data template whose each use makes a new TabbedMainsTest view that shares the
 * CourseDetailsViewModel of an enclosing element.
 */
namespace LantaVia.Views.CorePages.CourseDetails;

using Microsoft.Maui.Graphics;
using LantaVia;
using LantaVia.Templates;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class CourseDetails : ContentPage
{
    private static DataTemplate CreateMainsTestTemplate() => new DataTemplate(() =>
    {
        var mainsTest = new TabbedMainsTest();
        // The "." path binds the whole ancestor context found up the visual tree, so the tab
        // reuses the page's view model rather than getting its own.
        mainsTest.SetBinding(
            BindableObject.BindingContextProperty,
            new Binding(
                ".",
                source: new RelativeBindingSource(
                    RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(CourseDetailsViewModel))));
        return mainsTest;
    });
};
