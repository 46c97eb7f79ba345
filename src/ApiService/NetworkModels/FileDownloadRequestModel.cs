/*
 * Carries four nullable strings, any of which may be left null.
 */
namespace LantaVia.ApiService.NetworkModels;

public class FileDownloadRequestModel
{
    public string? file_name { get; set; }

    public string? object_type { get; set; }

    public string? course_id { get; set; }

    public string? item_type { get; set; }
}
