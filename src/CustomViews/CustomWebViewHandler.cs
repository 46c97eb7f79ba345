#if WINDOWS
using Microsoft.Maui.Handlers;
using Microsoft.UI.Xaml;
using Microsoft.Web.WebView2.Core;
using WebView2 = Microsoft.UI.Xaml.Controls.WebView2;
using LantaVia.Utils;
using LantaVia.Storage;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;

namespace LantaVia.CustomViews;

/// <summary>
/// Windows handler that locks down WebView2 and injects authorization headers for the external
/// course site.
/// </summary>
public class CustomWebViewHandler : WebViewHandler
{
    private readonly IUserInfoContainer infoContainer;
    private readonly MainTestViewModel viewModel;

    public CustomWebViewHandler(IUserInfoContainer infoContainer, MainTestViewModel viewModel, ISmallDataStorage smallDataStorage)
    {
        this.infoContainer = infoContainer;
        this.viewModel = viewModel;
    }
    protected override void ConnectHandler(WebView2 platformView)
    {
        base.ConnectHandler(platformView);
        // Hooks WebView2 events only for CustomWebview; a plain WebView gets default behavior.
        if (VirtualView is CustomWebview customWebview)
        {
            platformView.CoreWebView2Initialized += PlatformView_CoreWebView2Initialized;
        }
    }

    /// <summary>
    /// CoreWebView2 exists only after this event, so settings and filters cannot be applied in
    /// ConnectHandler.
    /// </summary>
    private void PlatformView_CoreWebView2Initialized(WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args)
    {
        sender.CoreWebView2.ContextMenuRequested += (s, eventArgs) => { eventArgs.Handled = true; };
        sender.CoreWebView2.Settings.AreDevToolsEnabled = false;
        // Matches every request so the handler can add headers; it filters to documents itself.
        sender.CoreWebView2.AddWebResourceRequestedFilter("*", CoreWebView2WebResourceContext.All);
        sender.CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;
        sender.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
    }

    async private void CoreWebView2_NavigationStarting(CoreWebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        try
        {
            var loginUrl = infoContainer.getExternalLoginUrl() ?? "";
            var userInfo = infoContainer.getUserInfo();
            var redirectUrl = "https://" + userInfo?.personal_info?.public_domain_url + "/courses/";
            var currentUri = args.Uri;
            // Whatever remains after the login URL is treated as a course id; slashes are stripped
            // so "/123/" becomes "123".
            var extraCourseId = loginUrl == "" ? currentUri : currentUri.Replace(loginUrl, "");
            var isStorePage = Shell.Current.CurrentState.Location.OriginalString.Contains("Store");
            if(extraCourseId.Contains("/"))
            {
                extraCourseId = extraCourseId.Replace("/", "");
            }

            // On the store page, reaching the login page logs the user out instead of showing it.
            if (isStorePage && loginUrl != "" && currentUri.Contains(loginUrl))
            {
                if (Shell.Current is AppShell shell)
                {
                    await shell.Logout();
                    return;
                }
            }
            if(currentUri.Equals(redirectUrl) & isStorePage)
            {
                await Shell.Current.GoToAsync("//Course");
            }
            else if (extraCourseId.Length <= 5)
            {
                var mainPageUrl = infoContainer.getExternalUrl();

                // Placeholder strings stand in for missing URLs so Contains never receives null.
                if (currentUri.Contains(loginUrl ?? "############") && !currentUri.Contains(mainPageUrl ?? "#########"))
                {
                    // Cancel is set before any await, while WebView2 still reads the arguments.
                    args.Cancel = true;
                    await Task.Delay(200);
                    try
                    {
                        var tokenFetched = await viewModel.FetchExternalToken("");
                        if (tokenFetched)
                        {
                            // Reloads the main page only after a token was stored, so the next
                            // request carries it.
                            sender?.Navigate(mainPageUrl);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Data fetch failed: " + ex.Message);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Navigation handling failed: " + e.Message);
        }
    }

    private void CoreWebView2_WebResourceRequested(CoreWebView2 sender, CoreWebView2WebResourceRequestedEventArgs args)
    {
        var ctx = args.ResourceContext;
        // Only top-level page loads get headers; scripts, images and other subresources pass
        // unchanged.
        if (ctx != CoreWebView2WebResourceContext.Document)
        {
            return;
        }
        var requestHeaders = args.Request.Headers;
        requestHeaders.SetHeader("emb", "1");
        var userInfo = infoContainer.getUserInfo();
        var loginUrl = infoContainer.getExternalLoginUrl();
        var mainpageUrl = infoContainer.getExternalUrl();
        // Both URLs must be known; otherwise no Authorization header is sent.
        if (loginUrl != null && mainpageUrl != null)
            if (IsUnderUrl(args.Request.Uri, loginUrl) || IsUnderUrl(args.Request.Uri, mainpageUrl))
            {
                var extToken = infoContainer.getExternalToken();
                requestHeaders.SetHeader("Authorization", "Bearer " + extToken);
            }
    }

    /// <summary>
    /// True when scheme and host match ignoring case and the request path starts with the base
    /// path.
    /// </summary>
    private static bool IsUnderUrl(string requestUrl, string baseUrl)
    {
        if (!Uri.TryCreate(requestUrl, UriKind.Absolute, out var request) ||
            !Uri.TryCreate(baseUrl, UriKind.Absolute, out var target))
            return false;
        // Prefix match on the path, so a base of "/app" also matches "/application".
        return Uri.Compare(request, target, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
            && request.AbsolutePath.StartsWith(target.AbsolutePath, StringComparison.OrdinalIgnoreCase);
    }
}
#endif
