/*
 * Plain JSON holder for System.Text.Json, where each JsonPropertyName attribute fixes the wire key
 * regardless of the C# property name.
 */
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels;
public class Metadata
{

    [JsonPropertyName("metadata")]
    public string[] MetadataValue { get; set; }

    [JsonPropertyName("burl")]
    public string Burl { get; set; }

    [JsonPropertyName("hds")]
    public string Hds { get; set; }

    /// <summary>
    /// The JSON key is alternate_burl_list, so renaming this property is harmless while the
    /// attribute string stays.
    /// </summary>
    [JsonPropertyName("alternate_burl_list")]
    public string[] alternatteBurls { get; set; }

    [JsonPropertyName("all_encrypted_chunk_hash")]
    public string[] encyptedChunkHashes { get; set; }
}
