namespace LantaVia.Views.CorePages.CourseDetails;

using Microsoft.Maui.Graphics;
using UraniumUI.Pages;
using LantaVia;
using LantaVia.Helper;
using LantaVia.Templates;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages.CourseSearch;
using LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

[QueryProperty(nameof(ItemId), nameof(ItemId))]
public partial class CourseDetails : ContentPage
{
    public CourseDetails()
    {
        InitializeComponent();
        BindingContext = new CourseDetailsViewModel();
        // The page starts fully transparent and stays unseen until Opacity is raised.
        Opacity = 0;
    }

    private static DataTemplate CreateMainsTestTemplate() => new DataTemplate(() =>
    {
        var mainsTest = new TabbedMainsTest();
        // The tab takes the nearest ancestor's CourseDetailsViewModel as its own context, so it
        // shares the page's course data.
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
