namespace LantaVia.ApiService;

/// <summary>Downloads one file from its URL or its alternates (study material).</summary>
public interface ISingleFileDownloader : IFileDownloader
{
}

/// <summary>Downloads a video as encrypted chunks described by its metadata.</summary>
public interface IMultiFileDownloader : IFileDownloader
{
}
