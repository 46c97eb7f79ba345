/*
 * Holds a single url string as a plain auto-property without change notification.
 */
namespace LantaVia.ApiService.NetworkModels;

public class FileDownloadModel
{
    public string url { get; set; }
}
