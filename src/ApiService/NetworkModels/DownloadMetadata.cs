/*
 * Plain download-detail holders without change notification; object initializers must set the
 * required dataHashPair.
 */
namespace LantaVia.ApiService.NetworkModels;

public class DownloadMetadata
{
    public string[] metadata;

    public string[] burl;

    public required HashNamePair[] dataHashPair;
    public string hds;

    public string rawVideoId;
}

public class HashNamePair
{
    public string name;
    public string hash;
}
