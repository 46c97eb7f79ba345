// The API stand-in's mains practice: answer copies uploaded (multipart, part "file"), deleted and
// submitted against a course's subjects and daily limit; the uploaded copies are served back on the
// media address. Also the external web site's pages the test web views point at.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace ApiServer;

internal static class Practice
{
    private static readonly ConcurrentDictionary<string, (string Mobile, string Name, byte[] Bytes)> uploads = new();

    public static void Map(WebApplication app, State state)
    {
        var api = app.MapGroup("/api");
        api.MapPost("mains-practice/upload-file/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            if (!req.HasFormContentType)
                return Fail("Send the answer copy as a form");
            var file = (await req.ReadFormAsync()).Files["file"];
            if (file == null || file.ContentType != "application/pdf")
                return Fail("Only PDF answer copies are accepted");
            using var copy = new MemoryStream();
            await file.CopyToAsync(copy);
            var bytes = copy.ToArray();
            if (bytes.Length < 5 || System.Text.Encoding.ASCII.GetString(bytes, 0, 5) != "%PDF-")
                return Fail("The file is not a PDF");
            var id = Guid.NewGuid().ToString("N");
            uploads[id] = (user!["mobile"]!.GetValue<string>(), file.FileName, bytes);
            return Results.Json(new { file_id = id, file_url = $"https://{state.MediaHost()}/media/uploads/{id}.pdf", message = "File uploaded" });
        });

        api.MapPost("mains-practice/delete-uploaded-file/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var id = (await Server.Body(req)).Str("file_id");
            if (!uploads.TryGetValue(id, out var upload) || upload.Mobile != user!["mobile"]!.GetValue<string>() || !uploads.TryRemove(id, out _))
                return Fail("No such uploaded file");
            return Results.Json(new { success = "true" });
        });

        api.MapPost("mains-practice/submit-answer/{courseId}/", async (HttpRequest req, string courseId) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var body = await Server.Body(req);
            var practice = state.CoursesOf(user!).FirstOrDefault(c => c["id"]!.GetValue<string>() == courseId)?["mains_practice"];
            if (practice == null)
                return Fail("This course has no mains practice");
            if (!uploads.TryGetValue(body.Str("file_id"), out var upload) || upload.Mobile != user!["mobile"]!.GetValue<string>())
                return Fail("Upload the answer copy first");
            var subject = practice["subject_list"]!.AsArray().FirstOrDefault(s => s!["id"]!.GetValue<string>() == body.Str("subject_id"));
            if (subject == null)
                return Fail("Select a subject");
            if (!int.TryParse(body.Str("no_of_questions"), out var questions) || questions < 1)
                return Fail("Enter the number of questions answered");
            lock (practice)
            {
                var remaining = practice["remaining_no_of_question"]!.GetValue<int>();
                var submissions = practice["remaining_submission_per_day"]!.GetValue<int>();
                if (questions > remaining)
                    return Fail($"Only {remaining} questions are left");
                if (submissions < 1)
                    return Fail("No submissions are left today");
                practice["remaining_submission_per_day"] = submissions - 1;
                practice["remaining_no_of_question"] = remaining - questions;
                practice["submission_list"]!.AsArray().Insert(0, new JsonObject
                {
                    ["status"] = "SUBMITTED",
                    ["id"] = Guid.NewGuid().ToString("N"),
                    ["no_of_questions"] = questions,
                    ["subject_name"] = subject["name"]!.GetValue<string>(),
                    ["submitted_on"] = State.Now(),
                    ["answer_sheet_url"] = $"{{media}}/uploads/{body.Str("file_id")}.pdf",
                });
            }
            return Results.Json(new { success = "true" });
        });

        app.MapGet("/media/uploads/{name}", (HttpRequest req, string name) =>
            req.IsHttps && uploads.TryGetValue(Path.GetFileNameWithoutExtension(name), out var upload)
                ? Results.Bytes(upload.Bytes, "application/pdf")
                : Results.NotFound());

        // The external site (tests, store, chat) the web views open.
        app.MapGet("/web/{**path}", (HttpRequest req, string? path) => req.IsHttps
            ? Results.Content($"<html><body><h1>LantaVia web: /{path}</h1></body></html>", "text/html")
            : Results.NotFound());
    }

    private static IResult Fail(string message) => Server.Error(message);
}
