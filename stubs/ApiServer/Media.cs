// The API stand-in's downloads: generate-download-metadata/ (the chunk list encrypted to the
// client's key, see stubs/OpenSslLib) and, on the HTTPS media address, the video chunks (the hds
// header checked), the study-material files and the mirror-test file.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ApiServer;

public static class Media
{
    private const int ChunkSize = 32 * 1024;
    private static readonly ConcurrentDictionary<string, string> issuedHds = new();

    internal static void Map(WebApplication app, State state)
    {
        app.MapPost("/api/generate-download-metadata/", (HttpRequest req) => Metadata(req, state));

        var media = app.MapGroup("/media");
        media.MapGet("{videoId}/{chunk}", async (HttpRequest req, string videoId, string chunk) =>
        {
            if (!req.IsHttps)
                return Results.NotFound();
            if (!issuedHds.TryGetValue(State.Header(req, "hds"), out var allowed) || allowed != videoId)
                return Results.StatusCode(403);
            if (!chunk.StartsWith("chunk-") || !int.TryParse(chunk[6..9], out var index))
                return Results.NotFound();
            // A video may be served slowly, like one over a real network.
            await Task.Delay(state.VideoData(videoId)?["chunk_delay_ms"]?.GetValue<int>() ?? 0);
            return Results.Bytes(Chunk(videoId, index), "application/octet-stream");
        });
        app.MapGet("/mirror-test.bin", (HttpRequest req) =>
            req.IsHttps ? Results.Bytes(Chunk("mirror", 0), "application/octet-stream", enableRangeProcessing: true) : Results.NotFound());
    }

    /// <summary>The chunk list of a video, encrypted to the key the client sent (p).</summary>
    private static async Task<IResult> Metadata(HttpRequest req, State state)
    {
        if (state.Authorize(req, out var user) is { } denied)
            return denied;
        var body = await Server.Body(req);
        var item = state.Item(user!, body.Str("course_item_id"));
        var data = item?["data"];
        if (data == null || data["id"]!.GetValue<string>() != body.Str("video_id") || data["total_chunks_count"]!.GetValue<int>() == 0)
            return Server.Error("No such video", status: 404);
        if (item!["has_expired"]?.GetValue<bool>() == true)
            return Server.Error("This video has expired");

        var videoId = data["id"]!.GetValue<string>();
        var count = data["total_chunks_count"]!.GetValue<int>();
        var damaged = data["damaged_chunk"]?.GetValue<int>() ?? -1;
        var hds = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        issuedHds[hds] = videoId;
        var chunks = Enumerable.Range(0, count).Select(i => $"/{videoId}/chunk-{i:D3}.enc").ToArray();
        var metadata = new JsonObject
        {
            ["metadata"] = new JsonArray(chunks.Select(c => (JsonNode)c).ToArray()),
            ["burl"] = state.MediaHost() + "/media",
            ["hds"] = hds,
            ["alternate_burl_list"] = new JsonArray(),
            ["all_encrypted_chunk_hash"] = new JsonArray(Enumerable.Range(0, count)
                .Select(i => (JsonNode)Convert.ToHexString(SHA256.HashData(Chunk(videoId, i == damaged ? i + 1000 : i))).ToLowerInvariant()).ToArray()),
        };
        var clientKey = Convert.FromHexString(body.Str("p"));
        if (data["broken_metadata"]?.GetValue<bool>() == true)
            clientKey = OtherPublicKey();
        return Results.Json(Encrypt(metadata.ToJsonString(), clientKey));
    }

    /// <summary>A chunk's bytes: the video's encrypted stream, the same on every request.</summary>
    public static byte[] Chunk(string videoId, int index)
    {
        var bytes = new byte[ChunkSize];
        for (var block = 0; block * 32 < ChunkSize; block++)
            SHA256.HashData(Encoding.UTF8.GetBytes($"{videoId}:{index}:{block}")).CopyTo(bytes, block * 32);
        return bytes;
    }

    /// <summary>
    /// ECDH over P-256 with the client's public key (an uncompressed point); the AES-256-CBC key is
    /// SHA-256 of the shared secret. Answers {metadata (base64), iv (hex), spk (hex point)}.
    /// </summary>
    private static object Encrypt(string text, byte[] clientPoint)
    {
        using var server = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
        using var client = ECDiffieHellman.Create(new ECParameters
        {
            Curve = ECCurve.NamedCurves.nistP256,
            Q = new ECPoint { X = clientPoint[1..33], Y = clientPoint[33..65] },
        });
        var key = SHA256.HashData(server.DeriveRawSecretAgreement(client.PublicKey));
        using var aes = Aes.Create();
        aes.Key = key;
        aes.GenerateIV();
        var encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
        var q = server.ExportParameters(false).Q;
        return new
        {
            metadata = Convert.ToBase64String(encrypted),
            iv = Convert.ToHexString(aes.IV).ToLowerInvariant(),
            spk = "04" + Convert.ToHexString(q.X!).ToLowerInvariant() + Convert.ToHexString(q.Y!).ToLowerInvariant(),
        };
    }

    private static byte[] OtherPublicKey()
    {
        using var other = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
        var q = other.ExportParameters(false).Q;
        return [0x04, .. q.X!, .. q.Y!];
    }
}
