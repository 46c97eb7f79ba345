// The API stand-in's endpoints (see Program.cs). Every request after sign-in carries the bearer
// token, the device-id header and the app-version header; the account and device rules below
// answer with the codes the app handles (412 + code, 401 for a bad token).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;

namespace ApiServer;

public static class Server
{
    /// <summary>
    /// The API on apiUrl (plain HTTP) and, when the certificate of stubs/setup.sh is there, the media
    /// (video chunks, files, the mirror-test file) on mediaUrl over HTTPS.
    /// </summary>
    public static WebApplication Create(string apiUrl, string mediaUrl, string seedPath, string dataDir)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseKestrelHttpsConfiguration();
        var certDir = Environment.GetEnvironmentVariable("APISERVER_CERT_DIR") ?? "/var/lib/lantavia-media";
        var certificate = Path.Combine(certDir, "cert.pem");
        if (File.Exists(certificate))
        {
            var cert = X509Certificate2.CreateFromPemFile(certificate, Path.Combine(certDir, "key.pem"));
            builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(o => o.ServerCertificate = cert));
            builder.WebHost.UseUrls(apiUrl, mediaUrl);
        }
        else
        {
            Console.WriteLine($"no certificate in {certDir} (run stubs/setup.sh): media is not served");
            builder.WebHost.UseUrls(apiUrl);
        }
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var state = new State(JsonNode.Parse(File.ReadAllText(seedPath))!.AsObject(), dataDir).Started();
        state.MediaHost = () => app.Urls.Where(u => u.StartsWith("https://")).Select(u => new Uri(u).Authority).FirstOrDefault() ?? "";
        Map(app, state);
        Media.Map(app, state);
        Files.Map(app, state);
        Practice.Map(app, state);
        return app;
    }

    /// <summary>The error answer the app reads: {error_description: [message], code, data}.</summary>
    internal static IResult Error(string message, string code = "", JsonObject? data = null, int status = 400) =>
        Results.Json(new { error_description = new[] { message }, code, data = data ?? new JsonObject() }, statusCode: status);

    private static IResult Success(object success) => Results.Json(new { success });

    private static void Map(WebApplication app, State state)
    {
        var api = app.MapGroup("/api");

        // ---- sign-in ----
        api.MapPost("otp-login/", async (HttpRequest req) =>
        {
            var body = await Body(req);
            var mobile = body.Str("username");
            var user = state.User(mobile);
            if (user == null)
                return Error("No account is registered with this mobile number");
            var code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
            state.Otps[mobile] = (code, DateTime.UtcNow.AddMinutes(5));
            Directory.CreateDirectory(state.DataDir);
            File.WriteAllText(Path.Combine(state.DataDir, $"otp-{mobile}.txt"), code);
            Console.WriteLine($"OTP for {mobile}: {code}");
            return Success("OTP Generated");
        });

        api.MapPost("otp-verify/", async (HttpRequest req) =>
        {
            var body = await Body(req);
            var mobile = body.Str("username");
            if (!state.Otps.TryGetValue(mobile, out var otp) || otp.Expires < DateTime.UtcNow)
                return Error("The OTP has expired, please request a new one");
            if (otp.Code != body.Str("password"))
                return Error("Invalid OTP, please try again");
            state.Otps.TryRemove(mobile, out _);
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            state.Tokens[token] = mobile;
            return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = 86400, scope = "read write", refresh_token = "" });
        });

        api.MapGet("personal-info/", (HttpRequest req) => state.Authorize(req, out var user, devices: false) ?? Results.Json(new { personal_info = state.WithMedia(user!["personal_info"]) }));

        api.MapPost("logout/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out _, devices: false) is { } denied)
                return denied;
            state.Tokens.TryRemove(State.Token(req), out _);
            return Success("true");
        });

        api.MapPost("edit-personal-info/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            var body = await Body(req);
            if (body.Str("name").Length < 3 || !body.Str("email").Contains('@'))
                return Error("Enter your full name and a valid email");
            var info = user!["personal_info"]!.AsObject();
            info["name"] = body.Str("name");
            info["email"] = body.Str("email");
            return Success("true");
        });

        api.MapPost("skip-upgrade/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            user!["skipped_version"] = State.Header(req, "app-version");
            return Success("true");
        });

        // ---- devices ----
        api.MapPost("devices/register/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            var body = await Body(req);
            var devices = user!["devices"]!.AsArray();
            var deviceId = body.Str("device_id");
            if (body.Str("device_name").Length < 3 || deviceId.Length == 0)
                return Error("A device name of at least 3 letters and a device id are needed");
            if (devices.Any(d => d!["device_id"]!.GetValue<string>() == deviceId))
                return Error("This device is already registered");
            if (devices.Count >= user["max_devices"]!.GetValue<int>())
                return state.DeviceMismatch(user);
            var device = new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString("N"),
                ["device_name"] = body.Str("device_name"),
                ["device_id"] = deviceId,
                ["device_type"] = "C",
                ["device_os_type"] = "windows",
                ["created_on"] = State.Now(),
            };
            devices.Add(device);
            state.History(user, "REGISTER", device, req);
            return Success("true");
        });

        api.MapPost("devices/remove/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            var body = await Body(req);
            var devices = user!["devices"]!.AsArray();
            var device = devices.FirstOrDefault(d => d!["device_id"]!.GetValue<string>() == body.Str("device_id"));
            if (device == null)
                return Error("No such registered device");
            if (!state.Reasons.Any(r => r!["value"]!.GetValue<string>() == body.Str("reason")))
                return Error("Select a reason");
            var remaining = user["remaining_device_change_request"]!.GetValue<int>();
            if (remaining <= 0)
                return Error("Device change exhausted");
            user["remaining_device_change_request"] = remaining - 1;
            devices.Remove(device);
            state.History(user, "REMOVE", device.AsObject(), req);
            return Success("true");
        });

        api.MapPost("devices/switch/", async (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            var body = await Body(req);
            if (body.Str("device_id") != user!["active_device_id"]?.GetValue<string>())
                return Error("That device is not the active one");
            user["active_device_id"] = State.Header(req, "device-id");
            user["active_since"] = DateTime.UtcNow.ToString("O");
            return Success("true");
        });

        api.MapGet("devices/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var current = State.Header(req, "device-id");
            var devices = user!["devices"]!.AsArray().Select(d => new JsonObject
            {
                ["id"] = d!["id"]!.GetValue<string>(),
                ["user_id"] = user["personal_info"]!["id"]!.GetValue<string>(),
                ["user_agent"] = "LantaVia",
                ["device_name"] = d["device_name"]!.GetValue<string>(),
                ["device_id"] = d["device_id"]!.GetValue<string>(),
                ["device_os_type"] = d["device_os_type"]!.GetValue<string>(),
                ["device_type"] = d["device_type"]!.GetValue<string>(),
                ["comment"] = "",
                ["is_active"] = d["device_id"]!.GetValue<string>() == current,
                ["created_on"] = d["created_on"]!.GetValue<string>(),
                ["updated_on"] = d["created_on"]!.GetValue<string>(),
                ["is_registered"] = true,
            }).ToArray();
            return Results.Json(new
            {
                devices,
                device_request_history = user["device_request_history"],
                supported_devices = user["supported_devices"],
                device_remove_reason_list = state.Reasons,
                max_device_change_request = user["max_device_change_request"]!.GetValue<int>(),
                remaining_device_change_request = user["remaining_device_change_request"]!.GetValue<int>(),
            });
        });

        // ---- courses ----
        api.MapGet("courses/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var courses = state.CoursesOf(user!).Select(c => State.Pick(c, "id", "title", "image_url", "details", "pricing_model",
                "start_date_time", "enrolled_on", "expires_on", "expiry_date_time", "created_on", "percentage_completed", "tagline")).ToArray();
            return Results.Json(new { course_list = courses, live_class_list = state.LiveClasses(user!, null) });
        });

        api.MapGet("courses/{courseId}/", (HttpRequest req, string courseId) => state.CourseFolder(req, courseId, null));
        api.MapGet("courses/{courseId}/{folderId}/", (HttpRequest req, string courseId, string folderId) =>
            folderId == "mains-practice" ? state.MainsPractice(req, courseId) : state.CourseFolder(req, courseId, folderId));

        api.MapGet("live-classes/", (HttpRequest req, string? course_id) =>
            state.Authorize(req, out var user) ?? Results.Json(new { live_class_list = state.LiveClasses(user!, course_id) }));

        api.MapGet("videos/{id}/expiry-extend-request-detail/", (HttpRequest req, string id) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var item = state.Item(user!, id);
            if (item == null)
                return Error("No such item", status: 404);
            var requests = state.ExtendRequests.GetOrAdd((user!["mobile"]!.GetValue<string>(), id), _ => new());
            (string Reason, string On)? latest = requests.Count > 0 ? requests[^1] : null;
            return Results.Json(new
            {
                expiry_extend_request_detail = new
                {
                    expiry_extend_request_allowed = item["expiry_extend_request_allowed"]?.GetValue<bool>() == true,
                    has_expiry_extend_request_exhausted = requests.Count >= State.MaxExtendRequests,
                    max_expiry_extend_request_count = State.MaxExtendRequests,
                    remaining_expiry_extend_request_count = State.MaxExtendRequests - requests.Count,
                    expiry_extend_request = latest == null ? null : new
                    {
                        status = "REQUESTED",
                        message = latest.Value.Reason,
                        title = item["folder_name"]!.GetValue<string>(),
                        created_on = latest.Value.On,
                        updated_on = latest.Value.On,
                    },
                },
            });
        });

        api.MapPost("course-item/{id}/expiry-extend/", async (HttpRequest req, string id) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var item = state.Item(user!, id);
            if (item == null)
                return Error("No such item", status: 404);
            var reason = (await Body(req)).Str("reason");
            var requests = state.ExtendRequests.GetOrAdd((user!["mobile"]!.GetValue<string>(), id), _ => new());
            if (item["has_expired"]?.GetValue<bool>() != true || item["expiry_extend_request_allowed"]?.GetValue<bool>() != true)
                return Error("Access to this item cannot be requested");
            if (reason.Trim().Length < 10)
                return Error("Give a reason of at least 10 letters");
            lock (requests)
            {
                if (requests.Count >= State.MaxExtendRequests)
                    return Error("No access requests are left for this item");
                requests.Add((reason, State.Now()));
            }
            return Results.Json(new { success = true, message = "Your request has been sent" });
        });

        // ---- dashboard, announcements, notifications ----
        api.MapGet("student/dashboard/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var yours = state.CoursesOf(user!).Select(c => State.Pick(c, "id", "title", "details", "pricing_model", "start_date_time",
                "expiry_date_time", "created_on", "image_url", "expires_on", "percentage_completed")).ToArray();
            var popular = state.Seed["courses"]!.AsArray().Select(c => State.Pick(c!, "id", "title", "details", "pricing_model", "created_on")).ToArray();
            return Results.Json(new { dashboard_data = new { your_courses = yours, popular_courses = popular, announcements = state.Seed["announcements"] } });
        });

        api.MapGet("announcements/", (HttpRequest req) => state.Authorize(req, out _) ?? Results.Json(new { announcements = state.Seed["announcements"] }));

        api.MapGet("notifications/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var read = state.ReadNotifications.GetOrAdd(user!["mobile"]!.GetValue<string>(), _ => new ConcurrentDictionary<string, bool>());
            var list = state.Seed["notifications"]!.AsArray().Select(n =>
            {
                var copy = n!.DeepClone().AsObject();
                copy["is_read"] = copy["is_read"]!.GetValue<bool>() || read.ContainsKey(copy["id"]!.GetValue<string>());
                return copy;
            }).ToArray();
            return Results.Json(new { notifications = list });
        });

        api.MapPost("notifications/{id}/dismiss/", (HttpRequest req, string id) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            if (!state.Seed["notifications"]!.AsArray().Any(n => n!["id"]!.GetValue<string>() == id))
                return Error("No such notification", status: 404);
            state.ReadNotifications.GetOrAdd(user!["mobile"]!.GetValue<string>(), _ => new())[id] = true;
            return Success("true");
        });

        api.MapGet("external-auth/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user) is { } denied)
                return denied;
            var info = user!["personal_info"]!;
            if (info["mains_test"]?.GetValue<bool>() != true && info["prelims_test"]?.GetValue<bool>() != true)
                return Error("Tests are not enabled for your account");
            var web = $"https://{state.MediaHost()}/web";
            // The app reverses the decoded text and removes the user's id from it, so the id is
            // mixed into the reversed token before encoding.
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            var reversed = new string(token.Reverse().ToArray());
            var mixed = reversed[..8] + info["id"]!.GetValue<string>() + reversed[8..];
            var at = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(mixed)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Results.Json(new
            {
                at,
                mains_test_series_list_url = web + "/mains-test-series/",
                prelims_test_series_list_url = web + "/prelims-test-series/",
                login_web_url = web + "/login/",
            });
        });

        // ---- logs ----
        api.MapPost("log-activity/", async (HttpRequest req) => state.Authorize(req, out _, devices: false) ?? state.Log("activity", await Body(req)));
        api.MapPost("record-error/", async (HttpRequest req) => state.Authorize(req, out _, devices: false) ?? state.Log("error", await Body(req)));
        api.MapPost("devices/ad/", async (HttpRequest req) => state.Authorize(req, out _, devices: false) ?? state.Log("anomaly", await Body(req)));

        // A one-time upload address for the app's zipped logs; the PUT to it is kept in {data}/log-uploads.
        var uploadTokens = new ConcurrentDictionary<string, string>();
        api.MapPost("generate-log-presigned-url/", (HttpRequest req) =>
        {
            if (state.Authorize(req, out var user, devices: false) is { } denied)
                return denied;
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            uploadTokens[token] = user!["mobile"]!.GetValue<string>();
            return Results.Json(new { url = $"{req.Scheme}://{req.Host}/log-uploads/{token}.zip" });
        });
        app.MapPut("/log-uploads/{name}", async (HttpRequest req, string name) =>
        {
            if (req.ContentType != "application/zip" || !uploadTokens.TryRemove(Path.GetFileNameWithoutExtension(name), out var mobile))
                return Results.StatusCode(403);
            var folder = Directory.CreateDirectory(Path.Combine(state.DataDir, "log-uploads")).FullName;
            await using (var file = File.Create(Path.Combine(folder, $"{mobile}-{name}")))
                await req.Body.CopyToAsync(file);
            return Results.Ok();
        });
    }

    internal static async Task<JsonObject> Body(HttpRequest req)
    {
        try
        {
            var node = await JsonNode.ParseAsync(req.Body);
            var body = new JsonObject();
            foreach (var (key, value) in node?.AsObject() ?? new JsonObject())
                body[key.ToLowerInvariant()] = value?.DeepClone();
            return body;
        }
        catch (JsonException)
        {
            return new JsonObject();
        }
    }

    internal static string Str(this JsonObject body, string key) => body[key]?.ToString() ?? "";
}
