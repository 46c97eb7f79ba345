/*
 * Tests video download, playback and deletion for one learner, reading chunk files under
 * LorveRixExtracted in app.AppData and the server's activity.log and error.log in app.ServerData.
 * Download signs in, opens a course or one of its folders, taps the item's download button and
 * returns the course view model for the tests to poll. The tests cover a full download checked
 * chunk by chunk and played through the player's log and named pipe, then pausing, resuming and
 * cancelling, a chunk rejected for a wrong hash, and metadata the key cannot open.
 */
using System.Security.Cryptography;
using LantaVia.ApiService.NetworkModels;
using LantaVia.CustomViews;
using LantaVia.ViewModels;
using Microsoft.Maui.Controls;

namespace LantaVia.Tests;

[Collection("app")]
public class VideoTests(AppFixture app)
{
    private const string Mobile = "9000000009";

    private string Chunks(string course, string item) => Path.Combine(app.AppData, "LorveRixExtracted", Mobile, course, item);

    /// <summary>
    /// Polls for up to 30 seconds. An item missing from the list gives null, which matches neither
    /// true nor false, so the wait keeps going.
    /// </summary>
    private static Task WaitForDownloaded(CourseDetailsViewModel course, string item, bool downloaded) =>
        Host.WaitFor(() => course.CourseDetailsList.FirstOrDefault(i => i.Id == item)?.Is_downloaded == downloaded, TimeSpan.FromSeconds(30), $"{item} downloaded: {downloaded}");

    private async Task<CourseDetailsViewModel> Download(string course, string? folder, string item)
    {
        await Ui.SignInReady(app, Mobile);
        var page = await Ui.OpenCourse(course, folder);
        await Ui.TapOn<DownloadButton>(item);
        return page;
    }

    [Fact]
    public async Task A_video_downloads_to_the_end_with_every_chunk_as_served_then_plays_and_is_deleted()
    {
        var course = await Download("c1", null, "v1");
        await WaitForDownloaded(course, "v1", true);

        // Sorting by name puts chunk-000, chunk-001 and the rest in order, so index i lines up
        // with chunk i of vd1 as the server returns it.
        var files = Directory.GetFiles(Chunks("c1", "v1")).Order().ToArray();
        Assert.Equal(4, files.Length);
        for (var i = 0; i < files.Length; i++)
            Assert.Equal(SHA256.HashData(ApiServer.Media.Chunk("vd1", i)), SHA256.HashData(File.ReadAllBytes(files[i])));
        await Host.WaitFor(() => course.CourseSize != null, what: "the course size");
        Assert.Contains("VIDEO_DOWNLOAD", File.ReadAllText(Path.Combine(app.ServerData, "activity.log")));

        var log = Path.Combine(AppContext.BaseDirectory, "Player", "received.log");
        File.Delete(log);
        await Ui.TapOn<PlayButton>("v1");
        await Host.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("checked:"), what: "the player's line");
        var received = File.ReadAllLines(log);
        // The player's first line must begin with the chunk folder, followed by the literal
        // separator and the id vd1; its second line must be "checked: ok".
        Assert.StartsWith(Chunks("c1", "v1") + "|#|#|vd1|#|#|", received[0]);
        Assert.Equal("checked: ok", received[1]);
        // The pipe keeps serving the lesson to a player that connects again.
        using (var again = new System.IO.Pipes.NamedPipeClientStream(".", "VideoPlayerStream", System.IO.Pipes.PipeDirection.InOut))
        {
            await again.ConnectAsync(5000);
            Assert.Equal(received[0], new StreamReader(again).ReadLine());
        }
        await Host.InvokeAsync(Utils.GenericUtils.CloseChildProcesses);

        await Ui.TapOn<DeleteButton>("v1");
        await WaitForDownloaded(course, "v1", false);
        await Host.WaitFor(() => File.ReadAllText(Path.Combine(app.ServerData, "activity.log")).Contains("VIDEO_DELETE"), what: "VIDEO_DELETE");
        // Passes when the chunk folder is either gone or empty.
        Assert.False(Directory.Exists(Chunks("c1", "v1")) && Directory.GetFiles(Chunks("c1", "v1")).Length > 0);
    }

    [Fact]
    public async Task A_download_pauses_resumes_and_is_cancelled()
    {
        var course = await Download("c1", "f1", "v3");
        await Host.WaitFor(() => Directory.Exists(Chunks("c1", "v3")) && Directory.GetFiles(Chunks("c1", "v3")).Length > 2, what: "chunks arriving");

        await Ui.TapPopupText("Pause");
        // The files are counted twice, 800 ms apart, and the two counts must match, showing that
        // no chunk arrived while paused; the count must also be below 40.
        await Task.Delay(400);
        var paused = Directory.GetFiles(Chunks("c1", "v3")).Length;
        await Task.Delay(800);
        Assert.Equal(paused, Directory.GetFiles(Chunks("c1", "v3")).Length);
        Assert.True(paused < 40);

        await Ui.TapPopupText("Resume");
        await Host.WaitFor(() => Directory.GetFiles(Chunks("c1", "v3")).Length > paused, what: "chunks after resume");

        await Ui.TapPopupText("Cancel");
        await Host.WaitFor(() => File.ReadAllText(Path.Combine(app.ServerData, "activity.log")).Contains("VIDEO_DOWNLOAD_CANCEL"), what: "the cancel");
        // After the cancel is logged, the file count must stay the same over 800 ms, with a
        // missing folder counted as zero, and must also be below 40.
        await Task.Delay(500);
        var left = Directory.Exists(Chunks("c1", "v3")) ? Directory.GetFiles(Chunks("c1", "v3")).Length : 0;
        await Task.Delay(800);
        Assert.Equal(left, Directory.Exists(Chunks("c1", "v3")) ? Directory.GetFiles(Chunks("c1", "v3")).Length : 0);
        Assert.True(left < 40);
    }

    [Fact]
    public async Task A_chunk_whose_hash_does_not_match_is_not_kept()
    {
        // Taken before Download starts, so the alert awaited at the end of the test is matched
        // from this mark.
        var start = Host.Lines.Count;
        await Download("c3", "f3", "v6");

        await Host.WaitFor(() => File.Exists(Path.Combine(app.ServerData, "error.log"))
            && File.ReadAllText(Path.Combine(app.ServerData, "error.log")).Contains("Hash mismatch for /vd6/chunk-001.enc"), what: "the hash mismatch report");
        await Host.WaitFor(() => File.Exists(Path.Combine(Chunks("c3", "v6"), "chunk-000.enc")), what: "chunk-000, fetched beside it");
        Assert.False(File.Exists(Path.Combine(Chunks("c3", "v6"), "chunk-001.enc")));
        // Its retries run out and the learner is told.
        await Ui.WaitForLine("alert: Warning: Download failed, please check your internet connection!", start);
    }

    [Fact]
    public async Task Metadata_the_key_does_not_open_gives_download_unsuccessful()
    {
        var start = Host.Lines.Count;
        await Download("c3", "f3", "v5");

        await Ui.WaitForLine("alert: Warning: Download unsuccessful", start);
    }
}
