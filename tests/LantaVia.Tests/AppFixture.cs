using System.Reflection;
using LantaVia.ApiService.NetworkModels;
using Microsoft.AspNetCore.Builder;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LantaVia.Tests;

/// <summary>
/// Starts the API stand-in and then the app, once for the test run: the app as its Main does
/// (Application.Start with WinUI's App), on its own thread, with a fresh app-data folder and the
/// API address pointed at the stand-in.
/// </summary>
public sealed class AppFixture
{
    public AppFixture()
    {
        var root = Path.Combine(Path.GetTempPath(), "lantavia-tests-" + Guid.NewGuid().ToString("N"));
        AppData = Path.Combine(root, "app");
        ServerData = Path.Combine(root, "server");
        Server = ApiServer.Server.Create("http://127.0.0.1:0", "https://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "seed.json"), ServerData);
        Server.StartAsync().Wait();
        Environment.SetEnvironmentVariable("LANTAVIA_APPDATA", AppData);
        Environment.SetEnvironmentVariable("WMI_STANDIN_STATE", Path.Combine(root, "wmi-dns-state.txt"));
        Environment.SetEnvironmentVariable("LANTAVIA_API_URL", Server.Urls.First(u => u.StartsWith("http://")));
        var thread = new Thread(() => Microsoft.UI.Xaml.Application.Start(p => new LantaVia.WinUI.App())) { IsBackground = true, Name = "UI" };
        thread.Start();
        if (!Host.Ready.Wait(TimeSpan.FromSeconds(60)))
            throw new TimeoutException("the app did not start within 60 s\n" + string.Join("\n", Host.Lines));
    }

    public string AppData { get; }

    public string ServerData { get; }

    public WebApplication Server { get; }

    public string WmiState => Environment.GetEnvironmentVariable("WMI_STANDIN_STATE")!;

    public string Otp(string mobile) => File.ReadAllText(Path.Combine(ServerData, $"otp-{mobile}.txt"));
}

[CollectionDefinition("app")]
public sealed class AppCollection : ICollectionFixture<AppFixture>
{
}

/// <summary>Drives the running app as a person would: finds views, types, clicks and taps.</summary>
public static class Ui
{
    public static Task<string> Location() => Host.InvokeAsync(() => Shell.Current.CurrentState.Location.OriginalString);

    public static Task GoTo(string route, IDictionary<string, object>? query = null) =>
        Host.InvokeAsync(() => query == null ? Shell.Current.GoToAsync(route) : Shell.Current.GoToAsync(route, query));

    public static Task WaitForPage<TPage>() where TPage : Page =>
        Host.WaitFor(() => Shell.Current.CurrentPage is TPage, what: typeof(TPage).Name);

    public static Task WaitForLine(string text, int from = 0) =>
        Host.WaitFor(() => Host.Lines.Skip(from).Any(l => l.Contains(text)), what: $"a line with \"{text}\"");

    public static IEnumerable<Element> Descendants(Element root) =>
        ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));

    public static T Find<T>(Func<T, bool>? match = null) where T : Element =>
        Descendants(Shell.Current.CurrentPage).OfType<T>().First(e => match == null || match(e));

    public static T Named<T>(string name) where T : Element => (T)Shell.Current.CurrentPage.FindByName(name);

    /// <summary>The page's views, with the items its lists show.</summary>
    public static IEnumerable<Element> Shown() => Descendants(Shell.Current.CurrentPage)
        .SelectMany(e => e is ItemsView list ? Host.Realize(list).SelectMany(v => Descendants(v).Prepend(v)).Prepend(e) : [e]);

    /// <summary>Taps the first shown view bound to an item that matches, where it has a tap.</summary>
    public static Task TapItem<TItem>(Func<TItem, bool> match) => Tap(() => Shown().OfType<View>()
        .First(v => v.BindingContext is TItem item && match(item) && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));

    public static Task Type(string entryName, string text) => Host.InvokeAsync(() => Named<Entry>(entryName).Text = text);

    public static Task Click(string text) => Host.InvokeAsync(() =>
    {
        ((IButton)Find<Button>(b => b.Text == text)).Clicked();
        return true;
    });

    /// <summary>Taps the view's tap gestures, as a click on it would.</summary>
    public static Task Tap(Func<View> view) => Host.InvokeAsync(() =>
    {
        var target = view();
        var send = typeof(TapGestureRecognizer).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == "SendTapped");
        foreach (var tap in target.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            send.Invoke(tap, send.GetParameters().Length == 1 ? [target] : [target, null]);
        return true;
    });

    public static Task TapNamed(string name) => Tap(() => Named<View>(name));

    /// <summary>Taps the view whose tap runs the page's command of that name.</summary>
    public static Task TapCommand(string command) => Tap(() =>
    {
        var model = Shell.Current.CurrentPage.BindingContext;
        var wanted = model.GetType().GetProperty(command)!.GetValue(model);
        return Descendants(Shell.Current.CurrentPage).OfType<View>()
            .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command == wanted));
    });

    /// <summary>Signs out the way a 401 does: clears storage and the local user, back to the sign-in page.</summary>
    public static async Task Reset()
    {
        await Host.Ready;
        await Host.InvokeAsync(async () =>
        {
            var factory = Host.Services.GetRequiredService<Factory.DatabaseFactory>();
            var db = await factory.GetDatabaseInstance();
            SecureStorage.Default.RemoveAll();
            await db.DeleteUserInfoAsync();
            Utils.GenericUtils.CloseChildProcesses();
            factory.DeleteInstance();
            await Shell.Current.Navigation.PopToRootAsync(false);
            await Shell.Current.GoToAsync("//MainPage");
        });
        await WaitForPage<Views.MainPage>();
    }

    /// <summary>Phone number, OTP from the server, login: the sign-in job's steps.</summary>
    public static async Task SignIn(AppFixture app, string mobile)
    {
        await Reset();
        await Type("phoneNumber", mobile);
        await Click("Get OTP");
        await WaitForPage<Views.OtpPage>();
        await Type("OtpEntry", app.Otp(mobile));
        await Click("Login");
    }

    /// <summary>Signs in and registers this PC when asked: the courses page of a ready account.</summary>
    public static async Task SignInReady(AppFixture app, string mobile)
    {
        await SignIn(app, mobile);
        static bool Ready() => Shell.Current.CurrentPage is Views.CorePages.Courses { BindingContext: ViewModels.CourseViewModel { CourseListOriginal.Count: > 0 } };
        await Host.WaitFor(() => Ready() || Shell.Current.CurrentPage is Views.DeviceRegistration, what: "the course list or registration");
        if (await Host.InvokeAsync(() => Shell.Current.CurrentPage is Views.DeviceRegistration))
            await RegisterDevice("Test Computer");
        await Host.WaitFor(Ready, what: "the course list");
    }

    public static T Model<T>() => (T)Shell.Current.CurrentPage.BindingContext;

    /// <summary>Opens a course's page at a folder and waits for its items.</summary>
    public static async Task<ViewModels.CourseDetailsViewModel> OpenCourse(string courseId, string? folder = null)
    {
        await GoTo("CourseDetails", new Dictionary<string, object> { ["ItemId"] = courseId });
        await Host.WaitFor(() => Shell.Current.CurrentPage is Views.CorePages.CourseDetails.CourseDetails
            && Model<ViewModels.CourseDetailsViewModel>().CourseDetailsList.Count > 0, what: "the course items");
        var course = await Host.InvokeAsync(Model<ViewModels.CourseDetailsViewModel>);
        if (folder != null)
        {
            await TapItem<ApiService.NetworkModels.CourseFolderItem>(i => i.Id == folder);
            await Host.WaitFor(() => course.CourseDetailsList.All(i => i.Id != folder), what: "the folder's items");
        }
        return course;
    }

    /// <summary>Taps the tap of the first shown view of a type (a button) bound to the item with that id.</summary>
    public static Task TapOn<TView>(string itemId) where TView : View => Tap(() => Shown().OfType<TView>()
        .Where(b => b.BindingContext is ApiService.NetworkModels.CourseFolderItem { Id: var id } && id == itemId)
        .SelectMany(b => Descendants(b).OfType<View>().Prepend(b))
        .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()));

    /// <summary>Taps the shown view that has a tap and holds a label with the text, for the item that matches.</summary>
    public static Task TapLabelled<TItem>(string text, Func<TItem, bool> match) => Tap(() => Shown().OfType<View>()
        .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
            && Descendants(v).OfType<Label>().Any(l => l.Text == text)
            && Ancestors(v).Any(a => a.BindingContext is TItem item && match(item))));

    /// <summary>The texts of the labels a person sees on the page, its lists' items included.</summary>
    public static List<string> VisibleTexts() => Shown().OfType<Label>().Where(Visible).Select(l => l.Text).ToList();

    /// <summary>Does what opens a PDF viewer window, closes that window again and gives what it showed.</summary>
    public static async Task<string> ViewerOpenedBy(Func<Task> open, TimeSpan? timeout = null)
    {
        var windows = Host.Windows.Count;
        await open();
        await Host.WaitFor(() => Host.Windows.Count > windows, timeout, "the viewer window");
        var viewer = Assert.IsType<Views.Viewers.PdfViewer>(Host.Windows[^1].Page);
        var source = await Host.InvokeAsync(() => ((UrlWebViewSource)viewer.FindByName<WebView>("webview").Source).Url);
        await Host.InvokeAsync(() => Application.Current!.CloseWindow(Host.Windows[^1]));
        await Host.WaitFor(() => Host.Windows.Count == windows, what: "the viewer window closed");
        return source;
    }

    /// <summary>Whether a person sees the view: it and every view around it are visible.</summary>
    public static bool Visible(Element e) => Ancestors(e).OfType<VisualElement>().All(v => v.IsVisible);

    private static IEnumerable<Element> Ancestors(Element e)
    {
        for (var p = e; p != null; p = p.Parent)
            yield return p;
    }

    /// <summary>A sidebar entry tapped: the shell's handler gets the entry's route.</summary>
    public static Task Sidebar(string route) => Host.InvokeAsync(() =>
        ((AppShell)Shell.Current).OnNavigationItemClicked(Shell.Current, new TappedEventArgs(route)));

    /// <summary>Taps the popup's view that shows the text.</summary>
    public static Task TapPopupText(string text) => Tap(() =>
    {
        var label = Host.OpenPopups.SelectMany(p => Descendants(p)).OfType<Label>().First(l => l.Text == text);
        return (View)Descendants(Host.OpenPopups.Last()).OfType<View>()
            .First(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Descendants(v).Contains(label));
    });

    /// <summary>Names this PC on the registration page and registers it.</summary>
    public static async Task RegisterDevice(string name)
    {
        await WaitForPage<Views.DeviceRegistration>();
        await Type("DeviceName", name);
        await TapNamed("yesButtonContainer");
    }

}
