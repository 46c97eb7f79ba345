/*
 * Checks the learning features after sign-in: live classes launched as child processes, pages that
 * load an outside site in a web view, and the mains practice copy flow. Attend confirms each
 * launch through a log file under LiveClasses in the test output folder, deleting it first so that
 * only this launch counts. The practice test hands the file picker a prepared PDF through
 * Host.QueueAnswers and follows the course model's upload status between button presses, then
 * opens the answer sheets in the PDF viewer window.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Popups;
using LantaVia.ViewModels;
using LantaVia.Views.CorePages;
using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

[Collection("app")]
public class LearningTests(AppFixture app)
{
    private const string Mobile = "9000000009";

    private static readonly string LiveLog = Path.Combine(AppContext.BaseDirectory, "LiveClasses", "received.log");

    private static async Task Attend(string liveClassId)
    {
        // Deleted first, so a file left by an earlier launch cannot satisfy the wait.
        File.Delete(LiveLog);
        // Taps the view holding an "Attend" label whose ancestors include the item bound to this
        // live class.
        await Ui.TapLabelled<LiveClass>("Attend", liveClass => liveClass.Id == liveClassId);
        // Allows 30 s because a separate program has to start. The wait looks for the "checked:"
        // text, not just the file, because the file can exist before that text is written.
        await Host.WaitFor(() => File.Exists(LiveLog) && File.ReadAllText(LiveLog).Contains("checked:"), TimeSpan.FromSeconds(30), "the live class line");
        // The first line's fields are joined by "|#|#|": it must begin with the live class id and
        // end with the signed-in user's mobile and name.
        Assert.StartsWith(liveClassId + "|#|#|", File.ReadAllLines(LiveLog)[0]);
        Assert.EndsWith("|#|#|9000000009|#|#|Arjun Mehta", File.ReadAllLines(LiveLog)[0]);
        // Closes the launched program so that it does not run on into the next Attend or the next
        // test.
        await Host.InvokeAsync(Utils.GenericUtils.CloseChildProcesses);
    }

    [Fact]
    public async Task Live_classes_are_listed_and_attended_from_their_page_and_the_course_tab()
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.GoTo("//LiveClasses");
        // The list is null until loaded, hence the null-conditional chain; three live classes are
        // seeded.
        await Host.WaitFor(() => Ui.Model<LiveClassesViewModel>().LiveClasses?.Live_class_list?.Count == 3, what: "the live classes");
        await Attend("lc1");

        var course = await Ui.OpenCourse("c1");
        // Index 1 of MainTabView is the Live Classes tab; this course has two of the seeded
        // classes, and lc2 is attended from there.
        await Host.InvokeAsync(() => Ui.Named<Syncfusion.Maui.Toolkit.TabView.SfTabView>("MainTabView").SelectedIndex = 1);
        await Host.WaitFor(() => course.LiveClassFolderItems?.Live_class_list?.Count == 2, what: "the course's live classes");
        await Attend("lc2");
    }

    [Theory]
    [InlineData("//MainsTest", "/web/mains-test-series/")]
    [InlineData("//PrelimsTest", "/web/prelims-test-series/")]
    [InlineData("//Store", "/web/courses/")]
    [InlineData("//Chat", "/web/chat/")]
    public async Task A_test_page_shows_its_external_site(string route, string path)
    {
        await Ui.SignInReady(app, Mobile);
        await Ui.GoTo(route);
        // Only the URL's ending path is checked, and the web view must be visible while the
        // notingToLoad view stays hidden.
        await Host.WaitFor(() => Ui.Named<WebView>("webview") is { IsVisible: true, Source: UrlWebViewSource { Url: var url } } && url.EndsWith(path),
            what: route + " on " + path);
        Assert.False(await Host.InvokeAsync(() => Ui.Named<View>("notingToLoad").IsVisible));
    }

    [Fact]
    public async Task A_failed_token_fetch_shows_nothing_to_load()
    {
        // This account's token fetch fails, so the page must show the notingToLoad view and hide
        // the web view.
        await Ui.SignInReady(app, "9000000011");
        await Ui.GoTo("//MainsTest");
        await Host.WaitFor(() => Shell.Current.CurrentPage is MainsTest && Ui.Named<View>("notingToLoad").IsVisible, what: "nothing to load");
        Assert.False(await Host.InvokeAsync(() => Ui.Named<WebView>("webview").IsVisible));
    }

    [Fact]
    public async Task A_practice_copy_is_uploaded_deleted_uploaded_again_and_submitted_within_the_limit()
    {
        // The copy is written next to the app-data folder, outside the app's storage, for the
        // picker to hand over.
        var copy = Path.Combine(app.AppData, "..", "answer-copy.pdf");
        File.WriteAllBytes(copy, ApiServer.Files.Pdf("My answers", 2));
        await Ui.SignInReady(app, Mobile);
        var course = await Ui.OpenCourse("c2");
        // One submission is seeded, so a successful submit raises the count to two.
        await Host.WaitFor(() => course.PracticeModel?.Course?.Submission_list?.Count == 1, what: "the submissions");
        await Host.InvokeAsync(() => Ui.Named<Syncfusion.Maui.Toolkit.TabView.SfTabView>("MainTabView").SelectedIndex = 1);
        var start = Host.Lines.Count;
        // The tap may sit on SubmitCopyButton itself or on an inner view; whichever carries a
        // recognizer gets the tap.
        await Ui.Tap(() => Ui.Find<CustomViews.SubmitCopyButton>().GestureRecognizers.Count > 0
            ? Ui.Find<CustomViews.SubmitCopyButton>()
            : Ui.Descendants(Ui.Find<CustomViews.SubmitCopyButton>()).OfType<View>().First(v => v.GestureRecognizers.Count > 0));
        await Ui.WaitForLine("popup: SubmitMainsTestPracticeCopyPopup", start);
        // Single fails if the popup was opened more than once.
        var popup = Host.OpenPopups.OfType<SubmitMainsTestPracticeCopyPopup>().Single();
        Task Press(string text) => Host.InvokeAsync(() => ((IButton)Ui.Descendants(popup).OfType<Button>().First(b => b.Text == text)).Clicked());

        // Queues the path for the file picker that Select PDF opens; it is queued again before the
        // second upload because each pick takes one answer.
        Host.QueueAnswers(copy);
        await Press("Select PDF");
        // The status goes Success, then None, then Success for upload, delete and upload again,
        // and each step is awaited before the next press.
        await Host.WaitFor(() => course.MainsPracticeFileUploadStatus == "Success", what: "the upload");
        await Press("Delete");
        await Host.WaitFor(() => course.MainsPracticeFileUploadStatus == "None", what: "the delete");
        Host.QueueAnswers(copy);
        await Press("Select PDF");
        await Host.WaitFor(() => course.MainsPracticeFileUploadStatus == "Success", what: "the second upload");

        await Host.InvokeAsync(() => popup.FindByName<Picker>("picker").SelectedIndex = 2);
        await Host.InvokeAsync(() => popup.FindByName<Entry>("NumberOfQuestionsInThisAttempt").Text = "25");
        await Press("Submit");
        // 25 questions are refused with a warning that only 20 remain; 5 then fits and is
        // accepted.
        await Ui.WaitForLine("alert: Warning: You are trying to attempt 25 questions, but only 20 questions are remaining.", start);

        // More questions than the day's three submissions, within the twenty left.
        await Host.InvokeAsync(() => popup.FindByName<Entry>("NumberOfQuestionsInThisAttempt").Text = "5");
        await Press("Submit");
        await Ui.WaitForLine("alert: Warning: Mains practice copy submitted successfully", start);
        // Both entries show "Essay", one SUBMITTED and one EVALUATED.
        await Host.WaitFor(() => course.PracticeModel.Course.Submission_list.Count == 2, what: "the new submission");
        var shown = await Host.InvokeAsync(Ui.VisibleTexts);
        Assert.Equal(2, shown.Count(t => t == "Essay"));
        Assert.Contains("Status: SUBMITTED", shown);
        Assert.Contains("Status: EVALUATED", shown);

        // Taps the labelled button on the submission with that status and returns the URL the PDF
        // viewer loaded, closing its window again.
        Task<string> OpenedSheet(string button, string status) =>
            Ui.ViewerOpenedBy(() => Ui.TapLabelled<SubmissionList>(button, s => s.Status == status));
        // Entry 0 is the submission whose SUBMITTED button is tapped, and its URL must lie under
        // the server's uploads and end in .pdf.
        var submitted = course.PracticeModel.Course.Submission_list[0];
        Assert.Equal(submitted.Answer_sheet_url, await OpenedSheet("View Uploaded Answer Sheet", "SUBMITTED"));
        Assert.Matches("^https://127.0.0.1:[0-9]+/media/uploads/.+[.]pdf$", submitted.Answer_sheet_url);
        Assert.EndsWith("/media/files/evaluated-sb1.pdf", await OpenedSheet("View Evaluated Answer Sheet", "EVALUATED"));
    }
}
