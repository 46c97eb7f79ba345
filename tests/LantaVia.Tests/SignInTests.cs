/*
 * Drives the sign-in screens through Ui and checks the app's replies by waiting for lines it
 * writes to Host.Lines. The first test runs the phone page, then a wrong OTP, then the right one,
 * and reads back the secure-storage token and the saved profile. The second starts from a ready
 * sign-in and expects the main page to pass straight on to the courses.
 */
using LantaVia.Factory;
using LantaVia.Views;
using LantaVia.Views.CorePages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LantaVia.Tests;

[Collection("app")]
public class SignInTests(AppFixture app)
{
    [Fact]
    public async Task Sign_in_refuses_a_bad_number_and_a_wrong_otp_then_stores_the_token_and_profile()
    {
        await Ui.Reset();
        var start = Host.Lines.Count;
        await Ui.Type("phoneNumber", "12345");
        await Ui.Click("Get OTP");
        await Ui.WaitForLine("alert: Warning: Please enter a 10 digit mobile number!", start);

        await Ui.Type("phoneNumber", "9000000001");
        await Ui.Click("Get OTP");
        await Ui.WaitForPage<OtpPage>();
        var otp = app.Otp("9000000001");
        // A wrong code that still has four digits: one is added, then the result is wrapped and
        // zero-padded, so "0412" becomes "0413" and "9999" becomes "0000".
        await Ui.Type("OtpEntry", ((int.Parse(otp) + 1) % 10000).ToString("D4"));
        await Ui.Click("Login");
        await Ui.WaitForLine("alert: Error: Invalid OTP, please try again", start);
        Assert.Equal("//OtpPage", await Ui.Location());

        await Ui.Type("OtpEntry", otp);
        await Ui.Click("Login");
        await Ui.WaitForLine("navigated: //Course -> Courses", start);

        Assert.False(string.IsNullOrEmpty(await SecureStorage.Default.GetAsync("AuthToken")));
        var db = await Host.InvokeAsync(() => Host.Services.GetRequiredService<DatabaseFactory>().GetDatabaseInstance());
        var saved = await db.GetUserInfoAsync();
        Assert.Equal("Asha Verma", saved.personal_info.name);
    }

    [Fact]
    public async Task Start_with_a_stored_token_goes_to_the_courses()
    {
        await Ui.SignInReady(app, "9000000009");
        var start = Host.Lines.Count;

        await Ui.GoTo("//MainPage");

        await Ui.WaitForLine("navigated: //Course -> Courses", start);
    }
}
