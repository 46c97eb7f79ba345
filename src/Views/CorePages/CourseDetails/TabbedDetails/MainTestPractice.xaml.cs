/*
 * Shows a course's external practice page in a web view once the course details are known.
 * Services come from the app's service provider, and both the BindingContextChanged and Loaded
 * events call FetchExternalAtAsync when the binding context is a CourseDetailsViewModel with a
 * course detail. A successful token fetch shows the web view at the container's external URL;
 * otherwise the placeholder view is shown.
 */
using System.Threading.Tasks;
using LantaVia.ViewModels;
using LantaVia.Utils;
using LantaVia.Storage;
using Microsoft.Extensions.DependencyInjection;

namespace LantaVia.Views.CorePages.CourseDetails.TabbedDetails;

public partial class MainTestPractice : ContentView
{
    private readonly MainsPracticeViewModel viewModel;
    private readonly IUserInfoContainer infoContainer;
    /// <summary>
    /// Guards against loading twice, so the fetch runs at most once unless it throws. A false token
    /// result leaves this set, so that outcome is never retried.
    /// </summary>
    private bool hasLoadedData = false;

    public MainTestPractice()
	{
        InitializeComponent();
        var services = Application.Current?.Handler?.MauiContext?.Services;
        if (services == null)
        {
            throw new InvalidOperationException("MauiContext services are not available.");
        }
        this.viewModel = services.GetRequiredService<MainsPracticeViewModel>()!;
        this.infoContainer = services.GetRequiredService<IUserInfoContainer>()!;        
        this.BindingContextChanged += OnBindingContextChanged;
        this.Loaded += OnLoaded;
    }

    private async void OnBindingContextChanged(object? sender, EventArgs e)
    {
        if (!hasLoadedData && BindingContext is CourseDetailsViewModel vm && vm.CourseDetail != null)
        {
            await FetchExternalAtAsync(viewModel, infoContainer, vm);
        }
    }

    private async void OnLoaded(object? sender, EventArgs e)
    {
        // Waiting 100 ms before checking lets a binding context assigned just after Loaded still
        // be picked up.
        await Task.Delay(100);
        if (!hasLoadedData && BindingContext is CourseDetailsViewModel vm && vm.CourseDetail != null)
        {
            await FetchExternalAtAsync(viewModel, infoContainer, vm);
        }
    }

    private async Task FetchExternalAtAsync(MainsPracticeViewModel viewModel, IUserInfoContainer infoContainer, CourseDetailsViewModel vm)
    {
        if (hasLoadedData) return;
        
        try
        {
            if (vm?.CourseDetail?.Id != null)
            {
                // Set before the first await so that the other event handler, arriving while the
                // token fetch is pending, returns early instead of starting a second fetch.
                hasLoadedData = true;
                bool externalTokenFetchStatus = await viewModel.FetchExternalToken(vm.CourseDetail.Id);
                if(externalTokenFetchStatus)
                {
                    webview.Source = (WebViewSource)infoContainer.getExternalUrl();
                    notingToLoad.IsVisible = false;
                    webview.IsVisible = true;
                }
                else
                {
                    webview.IsVisible = false;
                    notingToLoad.IsVisible = true;
                }
            }
        }
        catch (System.Exception)
        {
            // Cleared so that a later BindingContextChanged or Loaded event can try again.
            hasLoadedData = false;
            webview.IsVisible = false;
            notingToLoad.IsVisible = true;
        }
    }
}
