/*
 * Exercises study-material PDFs from start to finish: sign in, open course c1, sync item s1, view
 * it and clear it again, plus the video-access request popup. Files are checked on disk under
 * app.AppData, server activity in the activity.log under app.ServerData, and the external viewer's
 * replies in its received.log. DownloadSyllabus is shared by the PDF tests and leaves the syllabus
 * downloaded, skipping the sync when the item already shows as downloaded. The last test signs in
 * as two learners in turn and checks that one learner's request does not show for the other.
 */
using System.Diagnostics;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ViewModels;
using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

[Collection("app")]
public class StudyMaterialTests(AppFixture app)
{
    private const string Mobile = "9000000001";

    /// <summary>
    /// Path of the file as downloaded; for example, Downloaded("c1", "sf1") gives
    /// AppData/LorveRix/StudyMaterial/9000000001/c1/sf1.pdf. Processed differs only in using the
    /// StudyMaterialProcessed folder.
    /// </summary>
    private string Downloaded(string course, string file, string mobile = Mobile) => Path.Combine(app.AppData, "LorveRix", "StudyMaterial", mobile, course, file + ".pdf");

    private string Processed(string course, string file, string mobile = Mobile) => Path.Combine(app.AppData, "LorveRix", "StudyMaterialProcessed", mobile, course, file + ".pdf");

    /// <summary>
    /// True when every file of the item is downloaded, so an item with no files counts as
    /// downloaded; First throws if the list has no item with that id.
    /// </summary>
    private static bool IsDownloaded(CourseDetailsViewModel course, string item) =>
        course.CourseDetailsList.First(i => i.Id == item).Data.Files.All(f => f.IsDownloaded);

    private static Func<CourseFolderItem, bool> Item(string id) => i => i.Id == id;

    private async Task<CourseDetailsViewModel> DownloadSyllabus(string mobile = Mobile)
    {
        await Ui.SignInReady(app, mobile);
        var course = await Ui.OpenCourse("c1");
        if (!IsDownloaded(course, "s1"))
        {
            await Ui.TapLabelled("Sync Data", Item("s1"));
            // Either the downloaded or the processed copy is accepted, within 60 seconds. Refresh
            // is then tapped, and the view model is polled until the item shows as downloaded.
            await Host.WaitFor(() => File.Exists(Downloaded("c1", "sf1", mobile)) || File.Exists(Processed("c1", "sf1", mobile)), TimeSpan.FromSeconds(60), "the syllabus on disk");
            await Ui.Tap(() => Ui.Find<Label>(l => l.Text == "Refresh"));
            await Host.WaitFor(() => IsDownloaded(course, "s1"), what: "the syllabus shown as downloaded");
        }
        return course;
    }

    private static string Text(string pdf)
    {
        // Runs pdftotext with "-" as its output so the extracted text arrives on standard output.
        // The output is read to the end before WaitForExit, because waiting first could block once
        // the pipe's buffer is full.
        var run = Process.Start(new ProcessStartInfo("pdftotext", [pdf, "-"]) { RedirectStandardOutput = true })!;
        var text = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        return text;
    }

    [Fact]
    public async Task A_pdf_downloads_then_opens_watermarked_in_the_viewer_and_is_deleted()
    {
        var course = await DownloadSyllabus();
        Assert.True(File.Exists(Downloaded("c1", "sf1")) || File.Exists(Processed("c1", "sf1")));
        await Host.WaitFor(() => File.ReadAllText(Path.Combine(app.ServerData, "activity.log")).Contains("SM_DOWNLOAD"), what: "SM_DOWNLOAD");

        var log = Path.Combine(AppContext.BaseDirectory, "PdfViewer", "received.log");
        File.Delete(log);
        await Ui.TapLabelled("View", Item("s1"));
        await Host.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("checked:"), TimeSpan.FromSeconds(60), "the viewer's line");
        // The viewer log must hold exactly two lines: the processed file's path with
        // "#syllabus.pdf" appended, then "checked: ok".
        Assert.Equal([Processed("c1", "sf1") + "#syllabus.pdf", "checked: ok"], File.ReadAllLines(log));
        Assert.Contains("700001", Text(Processed("c1", "sf1")));
        await Host.WaitFor(() => File.ReadAllText(Path.Combine(app.ServerData, "activity.log")).Contains("SM_OPEN"), what: "SM_OPEN");

        var start = Host.Lines.Count;
        await Ui.TapLabelled("Clear Local Data", Item("s1"));
        // The first delete is refused while the viewer is still open. Closing the app's child
        // processes lets the second tap remove both copies and clear the downloaded state.
        await Ui.WaitForLine("alert: Warning: Please close the Study Material before deleting any Study Material", start);
        await Host.InvokeAsync(Utils.GenericUtils.CloseChildProcesses);

        await Ui.TapLabelled("Clear Local Data", Item("s1"));
        await Host.WaitFor(() => !IsDownloaded(course, "s1") && !File.Exists(Processed("c1", "sf1")) && !File.Exists(Downloaded("c1", "sf1")), what: "the syllabus deleted");
    }

    [Fact]
    public async Task With_printing_allowed_a_pdf_opens_in_the_app_s_own_viewer_window()
    {
        await DownloadSyllabus("9000000010");

        var source = await Ui.ViewerOpenedBy(() => Ui.TapLabelled("View", Item("s1")), TimeSpan.FromSeconds(60));

        Assert.Equal(Path.Combine(app.AppData, "LorveRix", "StudyMaterialProcessed", "9000000010", "c1", "sf1.pdf"), source);
    }

    [Fact]
    public async Task Access_to_an_expired_video_is_requested_with_a_reason_of_ten_letters_or_more()
    {
        await Ui.SignInReady(app, "9000000009");
        var course = await Ui.OpenCourse("c1");
        var start = Host.Lines.Count;
        await Ui.TapOn<CustomViews.RequestVideoAccess>("v2");
        await Ui.WaitForLine("popup: RequestVideoAccessPopup", start);
        var popup = Host.OpenPopups.OfType<Popups.RequestVideoAccessPopup>().Single();
        // This count is taken before the request. After submitting, it must drop by exactly one,
        // and the other learner must still see this original value.
        var requests = course.CourseItemExtensionStatus.Expiry_extend_request_detail.Remaining_expiry_extend_request_count;

        // "Too late" has 8 characters, fewer than the 10 the popup requires, so this first submit
        // only raises the validation alert.
        await Host.InvokeAsync(() => popup.FindByName<Entry>("ExpiryReasonEntry").Text = "Too late");
        await Host.InvokeAsync(() => ((IButton)Ui.Descendants(popup).OfType<Button>().First(b => b.Text == "Submit")).Clicked());
        await Ui.WaitForLine("alert: Validation Error: Reason should be at least 10 characters long!", start);

        await Host.InvokeAsync(() => popup.FindByName<Entry>("ExpiryReasonEntry").Text = "I was travelling for my exams");
        await Host.InvokeAsync(() => ((IButton)Ui.Descendants(popup).OfType<Button>().First(b => b.Text == "Submit")).Clicked());
        await Host.WaitFor(() => course.CourseItemExtensionStatus.Expiry_extend_request_detail.Expiry_extend_request?.Status == "REQUESTED", what: "the request status");
        Assert.Equal("I was travelling for my exams", course.CourseItemExtensionStatus.Expiry_extend_request_detail.Expiry_extend_request.Message);
        Assert.Equal(requests - 1, course.CourseItemExtensionStatus.Expiry_extend_request_detail.Remaining_expiry_extend_request_count);
        Assert.False(course.ShouldHideExtensionRequestForm);

        // Another learner of the course sees neither the request nor its count.
        await Ui.SignInReady(app, "9000000010");
        var other = await Ui.OpenCourse("c1");
        start = Host.Lines.Count;
        await Ui.TapOn<CustomViews.RequestVideoAccess>("v2");
        await Ui.WaitForLine("popup: RequestVideoAccessPopup", start);
        await Host.WaitFor(() => other.CourseItemExtensionStatus?.Expiry_extend_request_detail?.Remaining_expiry_extend_request_count == requests, what: "the other learner's count");
        Assert.DoesNotContain(await Host.InvokeAsync(() => Ui.Descendants(Host.OpenPopups.Last()).OfType<Label>().Select(l => l.Text).ToList()), t => t == "I was travelling for my exams");
    }
}
