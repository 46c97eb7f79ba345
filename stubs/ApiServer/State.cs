// The API stand-in's state: the seed (users, devices, courses, live classes, announcements,
// notifications) and what requests change (OTPs, tokens, devices, read notifications, access
// requests, logs), with the account and device rules.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace ApiServer;

internal sealed class State(JsonObject seed, string dataDir)
{
    public JsonObject Seed { get; } = seed;
    public string DataDir { get; } = dataDir;
    public ConcurrentDictionary<string, (string Code, DateTime Expires)> Otps { get; } = new();
    public ConcurrentDictionary<string, string> Tokens { get; } = new();
    public ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> ReadNotifications { get; } = new();
    public const int MaxExtendRequests = 3;
    /// <summary>Access requests by learner (mobile) and item.</summary>
    public ConcurrentDictionary<(string Mobile, string Item), List<(string Reason, string On)>> ExtendRequests { get; } = new();
    public JsonArray Reasons => Seed["device_remove_reasons"]!.AsArray();

    /// <summary>host:port of the HTTPS media address, once the server listens.</summary>
    public Func<string> MediaHost { get; set; } = () => "";

    /// <summary>The node with "{media}" in its texts pointed at the media address.</summary>
    public JsonNode? WithMedia(JsonNode? node) =>
        node == null ? null : JsonNode.Parse(node.ToJsonString().Replace("{media}", "https://" + MediaHost() + "/media").Replace("{web}", MediaHost() + "/web").Replace("{mediahost}", MediaHost()));
    private readonly object gate = new();

    /// <summary>
    /// Each user's personal info is the seed's defaults under the user's own fields; a seeded
    /// active device counts as active from the server's start.
    /// </summary>
    public State Started()
    {
        foreach (var user in Seed["users"]!.AsArray())
        {
            var info = Seed["personal_info_defaults"]!.DeepClone().AsObject();
            foreach (var (key, value) in user!["personal_info"]!.AsObject())
                info[key] = value?.DeepClone();
            user["personal_info"] = info;
            if (user["active_device_id"] != null && user["active_since"] == null)
                user["active_since"] = DateTime.UtcNow.ToString("O");
        }
        return this;
    }

    public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

    public static string Header(HttpRequest req, string name) => req.Headers[name].ToString();

    public static string Token(HttpRequest req)
    {
        var value = Header(req, "Authorization");
        return value.StartsWith("Bearer ") ? value["Bearer ".Length..] : "";
    }

    public JsonObject? User(string mobile) =>
        Seed["users"]!.AsArray().FirstOrDefault(u => u!["mobile"]!.GetValue<string>() == mobile)?.AsObject();

    private static IResult Fail(string message, string code, JsonObject? data = null, int status = 412) =>
        Server.Error(message, code, data, status);

    /// <summary>
    /// Null when the request may go on; else the refusal. With devices, the account and device
    /// rules apply in this order: app version (V0003 forced, V0002 unless skipped), blocked
    /// account (D0001), incomplete profile (D0006), computers not allowed (D0005), device blocked
    /// (D0003), unregistered device (D0004 past the limit, else D0002), another device active
    /// within the lock window (S0004).
    /// </summary>
    public IResult? Authorize(HttpRequest req, out JsonObject? user, bool devices = true)
    {
        user = Tokens.TryGetValue(Token(req), out var mobile) ? User(mobile) : null;
        if (user == null)
            return Fail("Authentication credentials were not provided or are invalid", "401", status: 401);
        if (!devices)
            return null;
        lock (gate)
            return DeviceRules(req, user);
    }

    private IResult? DeviceRules(HttpRequest req, JsonObject user)
    {
        var settings = Seed["settings"]!;
        var version = Version.TryParse(Header(req, "app-version"), out var v) ? v : new Version(0, 0);
        var link = new JsonObject { ["lorverix_windows_build_download_link"] = settings["download_link"]!.GetValue<string>() };
        if (version < Version.Parse(settings["min_version"]!.GetValue<string>()))
            return Fail("V0003: this version is no longer supported, please update", "V0003", link);
        if (version < Version.Parse(settings["latest_version"]!.GetValue<string>()) && user["skipped_version"]?.GetValue<string>() != Header(req, "app-version"))
            return Fail("V0002: a newer version is available", "V0002", link);
        if (user["blocked"]?.GetValue<bool>() == true)
            return Fail("D0001: your account is blocked, contact your institution", "D0001");
        var info = user["personal_info"]!;
        if (string.IsNullOrEmpty(info["name"]?.GetValue<string>()) || string.IsNullOrEmpty(info["email"]?.GetValue<string>()))
            return Fail("D0006: complete your name and email", "D0006",
                new JsonObject { ["name"] = info["name"]?.GetValue<string>() ?? "", ["email"] = info["email"]?.GetValue<string>() ?? "" });
        if (!user["supported_devices"]!.AsArray().Any(d => d!.GetValue<string>() == "C"))
            return Fail("D0005: this app is not enabled on computers for your account", "D0005");
        var deviceId = Header(req, "device-id");
        if (user["device_blocked"]?.GetValue<bool>() == true)
            return Fail("D0003: this device is blocked", "D0003", new JsonObject
            {
                ["registered_devices"] = Registered(user),
                ["device_remove_reason_list"] = Reasons.DeepClone(),
            });
        var registered = user["devices"]!.AsArray();
        if (!registered.Any(d => d!["device_id"]!.GetValue<string>() == deviceId))
            return registered.Count >= user["max_devices"]!.GetValue<int>()
                ? DeviceMismatch(user)
                : Fail("D0002: this device is not registered", "D0002");
        var active = user["active_device_id"]?.GetValue<string>();
        var lockMinutes = user["active_device_lock_minutes"]?.GetValue<int>() ?? 0;
        var since = DateTime.TryParse(user["active_since"]?.GetValue<string>(), null, System.Globalization.DateTimeStyles.RoundtripKind, out var s) ? s : DateTime.MinValue;
        if (active != null && active != deviceId && lockMinutes > 0 && DateTime.UtcNow - since < TimeSpan.FromMinutes(lockMinutes))
        {
            var activeDevice = registered.FirstOrDefault(d => d!["device_id"]!.GetValue<string>() == active);
            return Fail("S0004: your account is active on another device", "S0004", new JsonObject
            {
                ["active_devices"] = new JsonArray(activeDevice == null ? [] : [Device(activeDevice)]),
                ["after_login_block_other_devices_login_for_minutes"] = lockMinutes,
            });
        }
        if (active != deviceId)
        {
            user["active_device_id"] = deviceId;
            user["active_since"] = DateTime.UtcNow.ToString("O");
        }
        return null;
    }

    public IResult DeviceMismatch(JsonObject user) =>
        Fail("D0004: you have reached your device limit, remove a device to register this one", "D0004", new JsonObject
        {
            ["registered_devices"] = Registered(user),
            ["device_remove_reason_list"] = Reasons.DeepClone(),
            ["remaining_device_change_request"] = user["remaining_device_change_request"]!.GetValue<int>(),
        });

    private static JsonArray Registered(JsonObject user) => new(user["devices"]!.AsArray().Select(d => (JsonNode)Device(d!)).ToArray());

    private static JsonObject Device(JsonNode d) => Pick(d, "id", "device_name", "device_id", "device_type", "device_os_type");

    public void History(JsonObject user, string type, JsonObject device, HttpRequest req)
    {
        user["device_request_history"]!.AsArray().Add(new JsonObject
        {
            ["id"] = Guid.NewGuid().ToString("N"),
            ["device_request_type"] = type,
            ["device_name"] = device["device_name"]!.GetValue<string>(),
            ["device_id"] = device["device_id"]!.GetValue<string>(),
            ["device_os_type"] = device["device_os_type"]!.GetValue<string>(),
            ["device_type"] = device["device_type"]!.GetValue<string>(),
            ["access_ip"] = req.HttpContext.Connection.RemoteIpAddress?.ToString() ?? "",
            ["created_on"] = Now(),
        });
    }

    public static JsonObject Pick(JsonNode node, params string[] keys)
    {
        var copy = new JsonObject();
        foreach (var key in keys)
            copy[key] = node[key]?.DeepClone();
        return copy;
    }

    public IEnumerable<JsonObject> CoursesOf(JsonObject user)
    {
        var ids = user["courses"]!.AsArray().Select(c => c!.GetValue<string>()).ToHashSet();
        return Seed["courses"]!.AsArray().Select(c => c!.AsObject()).Where(c => ids.Contains(c["id"]!.GetValue<string>()));
    }

    public JsonArray LiveClasses(JsonObject user, string? courseId)
    {
        var ids = CoursesOf(user).Select(c => c["id"]!.GetValue<string>()).ToHashSet();
        return new JsonArray(Seed["live_classes"]!.AsArray()
            .Where(l => ids.Contains(l!["course_id"]!.GetValue<string>()) && (courseId == null || l["course_id"]!.GetValue<string>() == courseId))
            .Select(l => (JsonNode)Pick(l!, "ext_live_class", "id", "title", "details", "subject_name", "teacher_name", "start_date_time", "expiry_date_time"))
            .ToArray());
    }

    /// <summary>Every item of the user's courses, in any folder.</summary>
    private IEnumerable<(JsonObject Course, string Folder, JsonObject Item)> Items(JsonObject user) =>
        CoursesOf(user).SelectMany(c => c["items"]!.AsObject().SelectMany(f => f.Value!.AsArray().Select(i => (c, f.Key, i!.AsObject()))));

    public JsonNode? VideoData(string videoId) => Seed["courses"]!.AsArray()
        .SelectMany(c => c!["items"]!.AsObject().SelectMany(f => f.Value!.AsArray()))
        .Select(i => i!["data"]).FirstOrDefault(d => d?["id"]?.GetValue<string>() == videoId);

    public JsonObject? Item(JsonObject user, string id) => Items(user).FirstOrDefault(x => x.Item["id"]!.GetValue<string>() == id).Item;

    public IResult CourseFolder(HttpRequest req, string courseId, string? folderId)
    {
        if (Authorize(req, out var user) is { } denied)
            return denied;
        var course = CoursesOf(user!).FirstOrDefault(c => c["id"]!.GetValue<string>() == courseId);
        var items = course?["items"]!.AsObject();
        if (course == null || !items!.ContainsKey(folderId ?? ""))
            return Server.Error("No such course or folder", status: 404);
        var crumbs = new List<JsonNode>();
        for (var folder = folderId; !string.IsNullOrEmpty(folder);)
        {
            var parent = items.First(f => f.Value!.AsArray().Any(i => i!["id"]!.GetValue<string>() == folder));
            var entry = parent.Value!.AsArray().First(i => i!["id"]!.GetValue<string>() == folder)!;
            crumbs.Insert(0, new JsonObject { ["id"] = folder, ["folder_name"] = entry["folder_name"]!.DeepClone(), ["item_type"] = "FOLDER" });
            folder = parent.Key;
        }
        var list = items[folderId ?? ""]!.AsArray().Select(i =>
        {
            var copy = i!.DeepClone().AsObject();
            copy["course_id"] = courseId;
            if (copy["item_type"]!.GetValue<string>() == "FOLDER")
                copy["child_item_count"] = items[copy["id"]!.GetValue<string>()]?.AsArray().Count ?? 0;
            return (JsonNode)copy;
        }).ToArray();
        return Results.Json(new
        {
            course = Pick(course, "id", "title", "details", "pricing_model", "start_date_time", "expiry_date_time", "created_on", "expiry_extend_request_allowed", "tab_list"),
            course_item = new { item_list = WithMedia(new JsonArray(list)) },
            breadcrumb_list = crumbs,
        });
    }

    public IResult MainsPractice(HttpRequest req, string courseId)
    {
        if (Authorize(req, out var user) is { } denied)
            return denied;
        var course = CoursesOf(user!).FirstOrDefault(c => c["id"]!.GetValue<string>() == courseId);
        var practice = course?["mains_practice"];
        if (course == null || practice == null)
            return Server.Error("This course has no mains practice", status: 404);
        var model = Pick(course, "id", "title", "details", "tab_list");
        foreach (var key in new[] { "mains_practice_max_no_of_question", "mains_practice_max_submission_per_day", "mains_practice_answer_file_size_limit_in_mb", "mains_practice_answer_file_page_count_limit" })
            model[key] = practice[key]?.DeepClone();
        model["mains_practice"] = true;
        model["subject_list"] = practice["subject_list"]!.DeepClone();
        model["submission_list"] = WithMedia(practice["submission_list"]);
        return Results.Json(new
        {
            course = model,
            mains_practice_remaining_no_of_question = practice["remaining_no_of_question"]!.GetValue<int>(),
            mains_practice_remaining_submission_per_day = practice["remaining_submission_per_day"]!.GetValue<int>(),
        });
    }

    /// <summary>Keeps what the app reports, one JSON line per entry, in {data}/{kind}.log.</summary>
    public IResult Log(string kind, JsonObject body)
    {
        Directory.CreateDirectory(DataDir);
        lock (gate)
            File.AppendAllText(Path.Combine(DataDir, kind + ".log"), body.ToJsonString() + "\n");
        return Results.Json(new { success = "true" });
    }
}
