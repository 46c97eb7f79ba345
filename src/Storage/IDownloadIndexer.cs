/*
 * An interface with no members, so it only names a type.
 */
namespace LantaVia.Storage;

public interface IDownloadIndexer
{
}
