/*
 * Checks the app's start-up and its Shell routes, reading navigation from the "navigated: route ->
 * page" lines in Host.Lines. The first test expects the titled window and the sign-in page as the
 * first navigation. The theory goes to each route in Routes and expects its page type, with no
 * "unhandled" line written after it.
 */
using LantaVia.Views;
using LantaVia.Views.CorePages;
using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

[Collection("app")]
public class StartTests
{
    [Fact]
    public async Task Start_opens_the_titled_window_on_the_sign_in_page()
    {
        await Host.Ready;

        Assert.Equal("LantaVia Courses", Host.NativeWindow!.Title);
        Assert.Equal("navigated: //MainPage -> MainPage", Host.Lines.First(line => line.StartsWith("navigated:")));
    }

    /// <summary>
    /// Each entry is one theory case, pairing a Shell route with the page type whose name must
    /// appear in that route's navigated line.
    /// </summary>
    public static TheoryData<string, Type> Routes => new()
    {
        { "//OtpPage", typeof(OtpPage) },
        { "//DeviceRegistration", typeof(DeviceRegistration) },
        { "//GenericDeviceErrors", typeof(GenericDeviceErrors) },
        { "//DeviceMismatch", typeof(DeviceMismatch) },
        { "//DeviceSwitchDetected", typeof(DeviceSwitchDetected) },
        { "//EditPersonalInfo", typeof(EditPersonalInfo) },
        { "//VersionUpgrade", typeof(VersionUpgrade) },
        { "//Home", typeof(Home) },
        { "//LiveClasses", typeof(LiveClasses) },
        { "//MainsTest", typeof(MainsTest) },
        { "//PrelimsTest", typeof(PrelimsTest) },
        { "//Store", typeof(Store) },
        { "//Chat", typeof(Chat) },
        { "//Notifications", typeof(Notifications) },
        { "//NoticeBoard", typeof(NoticeBoard) },
        { "//RegisteredDevices", typeof(RegisteredDevices) },
        { "//MyAccount", typeof(MyAccount) },
        { "//Settings", typeof(Settings) },
    };

    [Theory]
    [MemberData(nameof(Routes))]
    public async Task Every_route_creates_its_page(string route, Type page)
    {
        await Host.Ready;
        var before = Host.Lines.Count;

        // The device error pages are reached with the server's error data.
        var query = new Dictionary<string, object> { ["data"] = new ApiService.NetworkModels.ErrorData(), ["code"] = "D0001" };
        // Every route gets the same query, an empty ErrorData and a code, not only the device
        // error pages.
        await Host.InvokeAsync(() => Shell.Current.GoToAsync(route, query));

        // For example, "//Home" must produce the line "navigated: //Home -> Home".
        await Ui.WaitForLine($"navigated: {route} -> {page.Name}", before);
        Assert.DoesNotContain(Host.Lines.Skip(before), line => line.StartsWith("unhandled"));
    }
}
