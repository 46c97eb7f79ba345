/*
 * Exercises the pages reached from the sidebar, such as notifications, the notice board,
 * registered devices, the account page, settings, help links, log upload and logout. It also
 * checks which menu entries show for an account's flags and what navigation starts in the
 * background. Tests read view models from the page or from Host.Services, and they check effects
 * outside the app in files: the DNS state file the settings write and the zips the server keeps
 * under ServerData. Ui.Sidebar calls the shell's own item handler, so those tests take the same
 * path as a tap on a menu entry.
 */
using System.IO.Compression;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;
using LantaVia.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LantaVia.Tests;

[Collection("app")]
public class SidebarTests(AppFixture app)
{
    private const string Mobile = "9000000009";

    [Fact]
    public async Task Tapping_an_unread_notification_marks_it_read()
    {
        await Ui.SignInReady(app, "9000000012");
        await Ui.GoTo("//Notifications");
        var model = await Host.InvokeAsync(Ui.Model<NotificationsViewModel>);
        // Two unread notifications and one read one are seeded; both lists are null until loaded.
        await Host.WaitFor(() => model.UnreadNotifications?.Count == 2 && model.ReadNotifications?.Count == 1, what: "the notifications");

        // Tapping n1 moves it to the read list, so the counts swap to one and two and n2 is the
        // only unread one left.
        await Ui.TapItem<Notification>(n => n.Id == "n1");

        await Host.WaitFor(() => model.UnreadNotifications?.Count == 1 && model.ReadNotifications?.Count == 2, what: "n1 read");
        Assert.Equal("n2", model.UnreadNotifications!.Single().Id);
    }

    [Fact]
    public async Task The_notice_board_shows_announcements_in_full_on_read_more()
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.GoTo("//NoticeBoard");
        await Host.WaitFor(() => Ui.Model<NoticeBoardViewModel>().AnnouncementsData?.Count == 2, what: "the announcements");
        var start = Host.Lines.Count;

        // "Read More" on announcement a2 must open a WebViewPopup, shown by the host's "popup:"
        // line written after start.
        await Host.InvokeAsync(() => ((IButton)Ui.Shown().OfType<Button>().First(b => b.Text == "Read More" && b.BindingContext is Announcements { Id: "a2" })).Clicked());

        await Ui.WaitForLine("popup: WebViewPopup", start);
    }

    [Fact]
    public async Task A_registered_device_is_removed_with_a_reason()
    {
        await Ui.SignInReady(app, "9000000012");
        await Ui.GoTo("//RegisteredDevices");
        var model = await Host.InvokeAsync(Ui.Model<DeviceRegistrationViewModel>);
        // Counts only the devices flagged as registered, and gives 0 while the details are not
        // loaded.
        static int Registered(DeviceRegistrationViewModel m) => m.DeviceChangeDetails?.Devices?.Count(d => d.Is_registered) ?? 0;
        await Host.WaitFor(() => Registered(model) == 2, what: "two devices");
        // The history holds a REGISTER entry before the removal and must gain a REMOVE entry after
        // it.
        Assert.Contains("REGISTER", model.DeviceChangeDetails!.Device_request_history!.Select(h => h.Device_request_type));

        // The button of the OLD-TABLET-SERIAL device opens the reason popup; index 2 picks the
        // reason, and the model's command then carries out the removal.
        await Host.InvokeAsync(() => ((IButton)Ui.Shown().OfType<Button>().First(b => b.BindingContext is DevicesListItem { Device_id: "OLD-TABLET-SERIAL" })).Clicked());
        await Host.WaitFor(() => Host.OpenPopups.OfType<Popups.ChooseDeviceRemovalReasonPopup>().Any(), what: "the reason popup");
        var popup = Host.OpenPopups.OfType<Popups.ChooseDeviceRemovalReasonPopup>().Single();
        await Host.InvokeAsync(() => Ui.Descendants(popup).OfType<Picker>().Single().SelectedIndex = 2);
        await Host.InvokeAsync(() => model.DeactivateCurrentDeviceCommand.Execute(null));

        await Host.WaitFor(() => Registered(model) == 1, what: "one device left");
        Assert.Contains("REMOVE", model.DeviceChangeDetails!.Device_request_history!.Select(h => h.Device_request_type));
    }

    [Fact]
    public async Task My_account_shows_the_user()
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.GoTo("//MyAccount");
        // The account entries fill after load, so the name is awaited before all entry texts are
        // read.
        await Host.WaitFor(() => Ui.Shown().OfType<Entry>().Any(e => e.Text == "Arjun Mehta"), what: "the name");
        var texts = await Host.InvokeAsync(() => Ui.Shown().OfType<Entry>().Select(e => e.Text).ToList());
        Assert.Contains("arjun@mail.example", texts);
        Assert.Contains(Mobile, texts);
        Assert.Contains("700009", texts);
    }

    [Fact]
    public async Task Settings_switch_the_dns_to_cloudflare_and_back()
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.GoTo("//Settings");
        // The settings model's type is not named here; its ToggleDNSCommand is fetched by
        // reflection and run twice.
        var model = await Host.InvokeAsync(() => Shell.Current.CurrentPage.BindingContext);
        var toggle = (System.Windows.Input.ICommand)model.GetType().GetProperty("ToggleDNSCommand")!.GetValue(model)!;

        await Host.InvokeAsync(() => toggle.Execute(null));
        // The first toggle writes the Cloudflare resolver into the file at AppFixture.WmiState;
        // the second must remove it, back to automatic DNS.
        await Host.WaitFor(() => File.Exists(app.WmiState) && File.ReadAllText(app.WmiState).Contains("=1.1.1.1,"), what: "cloudflare set");

        await Host.InvokeAsync(() => toggle.Execute(null));
        await Host.WaitFor(() => !File.ReadAllText(app.WmiState).Contains("1.1.1.1"), what: "automatic again");
    }

    [Fact]
    public async Task Support_and_faq_open_their_urls()
    {
        await Ui.SignInReady(app, Mobile);
        var start = Host.Lines.Count;
        await Ui.Sidebar("//CustomerSupport");
        // Both lines are looked for from the same start, so the test does not check which came
        // first.
        await Ui.WaitForLine("opened: https://help.lantavia.example/support", start);
        await Ui.Sidebar("//Faq");
        await Ui.WaitForLine("opened: https://help.lantavia.example/faq", start);
    }

    [Fact]
    public async Task Logs_are_zipped_with_the_system_summary_and_uploaded()
    {
        await Ui.SignInReady(app, Mobile);
        // Writes one log file for each of Player and LiveClasses, named after the program, so the
        // zip can be checked for exactly one copy of each.
        foreach (var program in new[] { "Player", "LiveClasses" })
        {
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, program, "logs"));
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, program, "logs", program + "-log.txt"), program);
        }
        // The periodic uploads that navigation starts name their zips by the same second and may
        // take this one's file: the app then shows a failure, and a later second is tried.
        var uploaded = false;
        // At most five tries, each after a pause of over a second so that it names its zip by a
        // new second. Each try waits for an Information or Error alert and counts as a success
        // only on the success text.
        for (var attempt = 1; !uploaded && attempt <= 5; attempt++)
        {
            var start = Host.Lines.Count;
            await Ui.Sidebar("//UploadLogs");
            await Host.WaitFor(() => Host.Lines.Skip(start).Any(l => l.StartsWith("alert: Information:") || l.StartsWith("alert: Error:")), what: "the upload's answer");
            uploaded = Host.Lines.Skip(start).Any(l => l.Contains("alert: Information: Upload file successful"));
            if (!uploaded) await Task.Delay(1100);
        }
        // On failure, the message carries the last 30 host lines to show what happened.
        Assert.True(uploaded, string.Join("\n", Host.Lines.TakeLast(30)));

        // Opens the most recently written zip for this mobile in the server's upload folder.
        var zip = Directory.GetFiles(Path.Combine(app.ServerData, "log-uploads"), Mobile + "-*.zip")
            .OrderBy(File.GetLastWriteTimeUtc).Last();
        using var archive = ZipFile.OpenRead(zip);
        var names = archive.Entries.Select(e => e.Name).ToList();
        Assert.Contains("SystemInfo.txt", names);
        // Besides the system summary, the zip must hold an app log named logs*.txt and exactly one
        // copy of each program log written above.
        Assert.Contains(names, n => n.StartsWith("logs") && n.EndsWith(".txt"));
        Assert.Single(names, "Player-log.txt");
        Assert.Single(names, "LiveClasses-log.txt");
    }

    [Fact]
    public async Task Logout_clears_the_account_and_returns_to_sign_in()
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.Sidebar("//Logout");
        await Ui.WaitForPage<MainPage>();
        // Both the stored token and the user that IUserInfoContainer holds must be cleared.
        Assert.Null(await SecureStorage.Default.GetAsync("AuthToken"));
        Assert.Null(Host.Services.GetRequiredService<Utils.IUserInfoContainer>().getUserInfo());
    }

    [Theory]
    [InlineData(Mobile, true)]
    [InlineData("9000000011", false)]
    public async Task The_sidebar_shows_learning_entries_by_the_account_flags(string mobile, bool shown)
    {
        // Mobile's account has the learning flags and 9000000011's does not; the four learning
        // routes in the shared NavigationViewModel must all match the expected visibility.
        await Ui.SignInReady(app, mobile);
        await Ui.GoTo("//MyAccount");
        var model = Host.Services.GetRequiredService<NavigationViewModel>();
        await Host.WaitFor(() => model.RoutesList.Where(r => r.Route is "//LiveClasses" or "//MainsTest" or "//PrelimsTest" or "//Store")
            .All(r => r.IsVisible == shown), what: "the entries " + (shown ? "shown" : "hidden"));
    }

    [Fact]
    public async Task Navigating_uploads_the_logs_and_measures_the_mirror()
    {
        // No other test here uses 9000000010, so a zip with that prefix can only come from this
        // account's background upload.
        await Ui.SignInReady(app, "9000000010");
        await Ui.GoTo("//MyAccount");

        var container = Host.Services.GetRequiredService<Utils.IUserInfoContainer>();
        // The mirror check counts as done once the best URL it picked ends with the server's
        // mirror-test.bin path.
        await Host.WaitFor(() => container.getMirrorTestInfo()?.BestUrl?.EndsWith("/mirror-test.bin") == true, what: "the mirror measured");
        await Host.WaitFor(() => Directory.Exists(Path.Combine(app.ServerData, "log-uploads"))
            && Directory.GetFiles(Path.Combine(app.ServerData, "log-uploads"), "9000000010-*.zip").Length > 0, what: "the periodic log upload");
    }
}
