/*
 * Obtains encrypted download metadata for a course video and turns it into a DownloadMetadata
 * record. GenerateMetadata creates a native key pair, sends the public key with the course and
 * video ids to the API, and passes the returned Spk, Iv and Metadata to native decryption. It then
 * parses the resulting string as JSON and uses the helper methods to order the URLs and extract
 * the raw video id. Any missing field or exception gives null.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.DownloadingSystem;

namespace LantaVia.DownloadingSytem;

public class ChunkBasedMetadataDecryptor
{
    private CourseApiService apiService;
    /// <summary>
    /// Native key handle; it is zero until GenerateMetadata replaces it.
    /// </summary>
    private IntPtr pKey;

    public ChunkBasedMetadataDecryptor(CourseApiService apiService)
    {
        this.apiService = apiService;
        this.pKey = IntPtr.Zero;
    }

    public async Task<DownloadMetadata> GenerateMetadata(string courseId, string courseItemId, string videoId, string biasUrl)
    {
        try
        {
            pKey = NativeOpenSsl.GenerateKey();
            var pPublicKey = NativeOpenSsl.GetPublicKey(pKey);

            var meta = new GenerateVideoMetadataRequest
            {
                P = pPublicKey,
                Course_id = courseId,
                Video_id = videoId,
                Course_item_id = courseItemId,
            };

            var response = await apiService.GenerateDownloadMetadata(meta);

            // All three response fields are needed for decryption; if any is missing, the method
            // falls through to return null.
            if (response.Data != null && response.Data.Iv != null && response.Data.Spk != null && response.Data.Metadata != null)
                {
                var mediaMeta = NativeOpenSsl.GetVideoMetadata(pKey, response.Data.Spk, response.Data.Iv, response.Data.Metadata);

                if (mediaMeta != IntPtr.Zero)
                {
                    var key = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(mediaMeta);
                    if (key != null)
                    {
                        var data = JsonSerializer.Deserialize<Metadata>(key);
                        if (data != null)
                        {
                            if (data.MetadataValue != null)
                            {
                                // The primary Burl goes first, followed by the alternates, before
                                // reordering. Zip pairs names with hashes by position and stops at
                                // the shorter list, so 5 names and 4 hashes give 4 pairs.
                                DownloadMetadata downloadMetadata = new DownloadMetadata()
                                {
                                    metadata = data.MetadataValue,
                                    burl = GenerateBiasedUrls([data.Burl, .. data.alternatteBurls], biasUrl),
                                    hds = data.Hds,
                                    rawVideoId = getRawVideoId(data.MetadataValue.First()),
                                    dataHashPair = data.MetadataValue.Zip(data.encyptedChunkHashes, (meta, hash) => new HashNamePair
                                    {
                                        hash = hash,
                                        name = meta
                                    }).ToArray(),
                                };
                                return downloadMetadata;
                            }
                        }

                        Console.WriteLine("Decrypted metadata could not be used.");
                    }

                    Console.WriteLine(mediaMeta);
                }
            }
          
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }

        return null;
    }

    /// <summary>
    /// The host is the text before the first "/". For example, with the bias containing "h2", the
    /// list ["h1/a","h2/a"] becomes ["h2/a","h1/a"]. The last matching entry wins, and the array is
    /// changed in place.
    /// </summary>
    public string[] GenerateBiasedUrls(string[] normalUrlList,string urlBias)
    {
       
        int indexOfHost = -1;
        for (var i = 0; i < normalUrlList.Length; i++)
        {
            var hostName = normalUrlList[i].Split("/").First();

            if (urlBias.Contains(hostName))
            {
                indexOfHost = i;
            }
        }

        if (indexOfHost > -1)
        {
            var item = normalUrlList[indexOfHost];
            normalUrlList[indexOfHost] = normalUrlList[0]; // move first item to the selected slot
            normalUrlList[0] = item; // move selected item to first
        }

        return normalUrlList;
    }


    /// <summary>
    /// Strips the surrounding brackets and the quotes, splits on commas, and takes the first path
    /// segment after the last '|'. For example, "['a|vid/s1.ts','a|vid/s2.ts']" yields "vid". A
    /// string with no elements makes First throw.
    /// </summary>
    public string getRawVideoId(string md)
    {
        string[] elements = md.Trim('[', ']').Replace("'", "").Split(",", System.StringSplitOptions.RemoveEmptyEntries);
       
        string[] result = elements.Select(p =>
             p.Split('|').Last().Split('/', System.StringSplitOptions.RemoveEmptyEntries).First(

            )).ToArray();

        


        return result.First();
    }

    /// <summary>
    /// Keeps the last non-empty path segment of each entry, so "x/y/s1.ts" becomes "s1.ts".
    /// </summary>
    public string[] processMd(string[] md)
    {
       
        string[] converted = md.Select( e  => e.Split("/",System.StringSplitOptions.RemoveEmptyEntries).Last()).ToArray();
        return converted;
    }

}
