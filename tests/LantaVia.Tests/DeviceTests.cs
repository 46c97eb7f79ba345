/*
 * Walks the device and account checks that follow sign-in, using a seeded mobile number for each
 * server answer: registration, device limit, device switch, blocked device, version upgrade and
 * missing profile. Each test signs in, waits for the page that answer leads to, notes
 * Host.Lines.Count and then waits only for log lines written after that point, so lines from
 * earlier tests cannot satisfy a wait. Success is judged by the navigation line to the courses
 * page, by an alert text, by an opened link or by the sign-in page with its token gone.
 */
using LantaVia.Views;
using LantaVia.Views.CorePages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LantaVia.Tests;

[Collection("app")]
public class DeviceTests(AppFixture app)
{
    [Fact]
    public async Task An_unregistered_pc_is_registered_under_a_name_of_three_letters_or_more()
    {
        await Ui.SignIn(app, "9000000008");
        await Ui.WaitForPage<DeviceRegistration>();
        var start = Host.Lines.Count;

        await Ui.RegisterDevice("PC");
        // A two-letter name is refused with an alert and the route stays on registration, which
        // tests the lower bound of three.
        await Ui.WaitForLine("alert: Error: Device Name can't be smaller than 3 characters", start);
        Assert.Equal("//DeviceRegistration", await Ui.Location());

        await Ui.RegisterDevice("Study Laptop");
        await Ui.WaitForLine("navigated: //Course -> Courses", start);
        // The pause gives the shell time to settle on the new route after the navigation line is
        // logged, before Location is read.
        await Task.Delay(300);
        Assert.Equal("//Course", await Ui.Location());
    }

    [Fact]
    public async Task A_device_past_the_limit_removes_the_old_one_with_a_reason_then_registers()
    {
        await Ui.SignIn(app, "9000000002");
        await Ui.WaitForPage<DeviceMismatch>();
        var start = Host.Lines.Count;

        // Index 1 picks a removal reason. TapCommand finds the view whose tap is bound to the
        // model property of that exact name, so the name must match the view model's spelling.
        await Host.InvokeAsync(() => Ui.Named<Picker>("picker").SelectedIndex = 1);
        await Ui.TapCommand("UnReisterThisDeviceCommand");

        await Ui.RegisterDevice("Office Desktop");
        await Ui.WaitForLine("navigated: //Course -> Courses", start);
    }

    [Fact]
    public async Task A_switch_from_the_active_device_goes_to_the_courses()
    {
        await Ui.SignIn(app, "9000000006");
        // This account already has an active device, so naming this PC leads to the switch page
        // instead of the courses.
        await Ui.RegisterDevice("Second Desktop");
        await Ui.WaitForPage<DeviceSwitchDetected>();
        var start = Host.Lines.Count;

        await Ui.TapCommand("SwitchDeviceCommand");

        await Ui.WaitForLine("navigated: //Course -> Courses", start);
        await Task.Delay(300);
        Assert.Equal("//Course", await Ui.Location());
    }

    [Fact]
    public async Task A_blocked_device_shows_its_error_with_the_registered_device_and_logs_out()
    {
        await Ui.SignIn(app, "9000000004");
        await Ui.WaitForPage<GenericDeviceErrors>();
        // Both the error text and the registered device's name must be visible at the same time;
        // the wait covers the page filling after it appears.
        await Host.WaitFor(() => Ui.VisibleTexts() is var shown && shown.Contains("Device change exhausted") && shown.Contains("Study PC"), what: "the D0003 error and the device");

        await Ui.TapNamed("buttonContainer");

        await Ui.WaitForPage<MainPage>();
        // Tapping the button signs out: the stored auth token must be gone.
        Assert.Null(await SecureStorage.Default.GetAsync("AuthToken"));
    }

    [Fact]
    public async Task An_old_version_may_be_skipped_and_a_retired_one_offers_the_download()
    {
        // LANTAVIA_APP_VERSION is process-wide, so the finally block clears it even on failure;
        // otherwise later sign-ins would still run as an old version.
        try
        {
            // With 0.9.0 the upgrade page can be skipped straight to the courses; with 0.1.0 below
            // it offers the download.
            Environment.SetEnvironmentVariable("LANTAVIA_APP_VERSION", "0.9.0");
            await Ui.SignIn(app, "9000000001");
            await Ui.WaitForPage<VersionUpgrade>();
            var start = Host.Lines.Count;
            await Ui.TapCommand("SkipThisVersionCommand");
            await Ui.WaitForLine("navigated: //Course -> Courses", start);

            Environment.SetEnvironmentVariable("LANTAVIA_APP_VERSION", "0.1.0");
            await Ui.Reset();
            await Ui.SignIn(app, "9000000001");
            await Ui.WaitForPage<VersionUpgrade>();
            await Ui.TapCommand("GetNewUpdateCommand");
            await Ui.WaitForLine("opened: https://downloads.lantavia.example/LantaVia-setup.exe", start);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANTAVIA_APP_VERSION", null);
        }
    }

    [Fact]
    public async Task A_missing_name_and_email_are_asked_for_then_sent()
    {
        // Taken before sign-in, so the final check also covers alerts raised while signing in, not
        // only those after saving.
        var signIn = Host.Lines.Count;
        await Ui.SignIn(app, "9000000007");
        await Ui.WaitForPage<EditPersonalInfo>();
        var start = Host.Lines.Count;

        await Ui.Type("FullNameEntry", "Priya Nair");
        await Ui.Type("EmailEntry", "priya@mail.example");
        await Ui.Click("Save");

        await Ui.WaitForLine("navigated: //Course -> Courses", start);
        // No alert carrying D0006 may appear at any point from sign-in on.
        Assert.DoesNotContain(Host.Lines.Skip(signIn), l => l.StartsWith("alert:") && l.Contains("D0006"));
    }
}
