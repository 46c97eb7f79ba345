/*
 * Holds one message text for a finished download, empty until it is set.
 */
namespace LantaVia.ApiService;

public class DownloadCompleteMessage
{
    public string message = "";
}
