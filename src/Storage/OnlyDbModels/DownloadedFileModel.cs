/*
 * Carries a downloaded file's id, starting as an empty string rather than null.
 */
namespace LantaVia.Storage.OnlyDbModels;

public class DownloadedFileModel
{
    public string Id { get; set; } = "";
}
