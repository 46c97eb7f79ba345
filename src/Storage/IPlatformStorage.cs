/*
 * Checks for and deletes a course's downloaded files on disk, each keyed by file id and course id;
 * the video checks can also take a chunk count.
 */
namespace LantaVia.Storage;

public interface IPlatformStorage
{
    Task<bool> DoThisVideoFileExist(string FileId = "", string courseId = "default", string extension = ".zip", int totalChunksCount = 0);
    Task<bool> DoThisVideoPendingFileExist(string FileId, string courseId, string extenstnion, int totalChunksCount = 0);
    Task<bool> DoThisStudyMaterialFileExist(string FileId, string courseId);
    Task<bool> DeleteThisFile(string fileId, string courseId);
    Task<bool> DeleteExtactedFiles(string fileId, string courseId);
    Task<bool> DeleteStudyMaterial(string fileId, string courseId);
}
