/*
 * Shows a course's external content in a webview once a course details view model with a course
 * detail becomes the binding context. The constructor resolves the view model and user info
 * container from the running app's service provider. The first qualifying binding context change
 * asks for an external token for that course's id. On success the webview loads the container's
 * external URL; otherwise notingToLoad is shown instead.
 */
using System;
using System.Threading.Tasks;
using LantaVia.Utils;
using LantaVia.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class TabbedMainsTest : ContentView
{

    private readonly MainTestViewModel viewModel;
    private readonly IUserInfoContainer infoContainer;
    private bool hasLoadedData = false;

    public TabbedMainsTest()
    {
        InitializeComponent();

        // ✅ Resolve ViewModel via DI
        var services = Application.Current?.Handler?.MauiContext?.Services;
        // Constructing this view before the application's handler and MAUI context exist throws
        // here.
        if (services == null)
            throw new InvalidOperationException("MauiContext services are not available.");

        viewModel = services.GetRequiredService<MainTestViewModel>();
        infoContainer = services.GetRequiredService<IUserInfoContainer>();


        BindingContextChanged += TabbedMainsTest_BindingContextChanged;
    }

    private async void TabbedMainsTest_BindingContextChanged(object sender, EventArgs e)
    {
        // ✅ Check if binding context is set and not already fetched data
        if (!hasLoadedData && BindingContext is CourseDetailsViewModel vm && vm.CourseDetail != null)
        {
            // The flag is set before the await, so context changes during the fetch don't start a
            // second request.
            hasLoadedData = true;
            await FetchExternalAtAsync(viewModel, infoContainer, vm);
        }
    }


    private async Task FetchExternalAtAsync(MainTestViewModel viewModel, IUserInfoContainer infoContainer, CourseDetailsViewModel vm)
    {
        // Any exception, including one from a failed token call, shows the message in place of
        // the webview, as a refused token does.
        try
        {
            var externalTokenFetchStatus = await viewModel.FetchExternalToken(vm.CourseDetail.Id);
            if (externalTokenFetchStatus)
            {
                // The URL is read only after the token call succeeds.
                webview.Source = infoContainer.getExternalUrl();
                notingToLoad.IsVisible = false;
                webview.IsVisible = true;
            }
            else
            {
                webview.IsVisible = false;
                notingToLoad.IsVisible = true;
            }
        }
        catch (Exception)
        {
            webview.IsVisible = false;
            notingToLoad.IsVisible = true;
        }

    }
}
