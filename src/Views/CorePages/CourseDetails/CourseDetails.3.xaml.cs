using Syncfusion.Maui.Toolkit.TabView;
using LantaVia.ApiService.NetworkModels;
using LantaVia.CustomViews;
using LantaVia.Templates;

namespace LantaVia.Views.CorePages.CourseDetails;

[QueryProperty(nameof(ItemId), nameof(ItemId))]
public partial class CourseDetails : ContentPage
{
    public CourseDetails()
    {
        // Must run first; it builds the XAML tree that the tap handler is attached to.
        InitializeComponent();
    }

    #region Backbutton


    private void GoBack(object? sender, TappedEventArgs e)
    {
        // Replaces the whole root page with a fresh shell rather than popping, so no earlier
        // navigation stack survives going back.
        Application.Current.MainPage = new NavigationPage(new AppShell());
    }

    #endregion
}
