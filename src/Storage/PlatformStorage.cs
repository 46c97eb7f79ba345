/*
 * Checks whether a user's downloaded videos and study material are present on disk, and deletes
 * them. Every method except ListDirectoryFiles first loads the user record from the database. It
 * uses the record's mobile number as the per-user folder name, or "default" when none is stored.
 * Paths then take the form base/number/courseId/fileId plus an extension. Zipped videos sit under
 * BASE_PATH, their extracted chunks under BASE_EXTRACTED_PATH, and PDFs in a raw and a processed
 * study material folder.
 */
using Microsoft.Extensions.Logging;
using LantaVia.Storage.Db;
using LantaVia.Factory;
namespace LantaVia.Storage;

public class PlatformStorage(DatabaseFactory db,ILogger<PlatformStorage> logger) : IPlatformStorage
{
    /// <summary>
    /// All four roots live under the app data directory. Both study material roots are subfolders
    /// of BASE_PATH, while the extracted root sits beside it.
    /// </summary>
    public static readonly string BASE_PATH = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix");
    public static readonly string BASE_STUDY_MATERIAL_PATH = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix", "StudyMaterial");
    public static readonly string BASE_STUDY_MATERIAL_PROCESSED_PATH = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRix", "StudyMaterialProcessed");
    public static readonly string BASE_EXTRACTED_PATH = Path.Combine(FileSystem.Current.AppDataDirectory, "LorveRixExtracted");

    private readonly DatabaseFactory dbFactory = db;
    private readonly ILogger<PlatformStorage> _logger = logger;
    /// <summary>
    /// Returns full file paths, without subfolders. Any error, such as a missing directory, yields
    /// an empty list instead of throwing.
    /// </summary>
    public List<string> ListDirectoryFiles(string path)
    {
        
        try
        {
            var directoryContents = new List<string>(Directory.GetFiles(path));

            return directoryContents;
        }
        catch
        {
            return [];
        }
    }

    /// <summary>
    /// A video counts as present in three cases: its zip exists, an extracted folder named after
    /// the zip exists, or the extracted fileId folder holds exactly totalChunksCount files.
    /// </summary>
    public async Task<bool> DoThisVideoFileExist(string FileId="",string courseId="default",string extension=".zip",int totalChunksCount = 0)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default"; 
        bool doesZipExist = File.Exists(Path.Combine(BASE_PATH,phoneNumber, courseId, FileId + extension));
        bool IsVideoExtracted = Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, FileId + extension));

        // With the default totalChunksCount of 0, an existing but empty fileId folder matches (0
        // == 0) and makes the method return true. With an empty FileId, Path.Combine skips that
        // part and the files of the course folder itself are counted.
        bool doesNumberOfFilesMatch = Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, FileId ?? ""))
            && Directory.GetFiles(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, FileId ?? "")).Count() == totalChunksCount;

        if (doesZipExist || IsVideoExtracted || doesNumberOfFilesMatch)
        {
            return true;
        }

        return false;
    }
    public async Task<bool> DoThisStudyMaterialFileExist(string FileId,string courseId)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default";
        bool doesPdfExist = File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, phoneNumber, courseId, FileId+".pdf"));
        if (doesPdfExist || File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH,phoneNumber, courseId,FileId + ".pdf")))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the zip under BASE_PATH is removed; extracted chunks are left to DeleteExtactedFiles.
    /// Returns true only when the zip existed and was deleted. Returns false when it was absent or
    /// the delete failed, the latter after logging a warning.
    /// </summary>
    public async Task<bool> DeleteThisFile(string fileId, string courseId)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default";
        try
        {
            if (File.Exists(Path.Combine(PlatformStorage.BASE_PATH, phoneNumber, courseId, fileId + ".zip")))
            {

                try
                {
                    File.Delete(Path.Combine(PlatformStorage.BASE_PATH,phoneNumber, courseId, fileId + ".zip"));
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex,"exception whilie deleting video file");
                    return false;
                }

            }
            return false;
        }
        catch (Exception ex)
        {
            // Reached when building or checking the path throws; the method then falls through to
            // return false.
            Console.WriteLine(ex.Message);
            _logger.LogWarning(ex,"exception whilie deleting video file as whole");
        }
        return false;
    }

    public async Task<bool> DeleteExtactedFiles(string fileId, string courseId)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default";
        // Deletion runs only when an extracted folder named fileId.zip or fileId exists; otherwise
        // nothing is touched and false is returned.
        if (Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId+".zip")) 
            || Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId??"")))
        {
            try
            {

                // A plain file named fileId.zip is removed if present; otherwise the folder of
                // that name is removed with its contents.
                if (File.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip")))
                {
                    File.Delete(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip"));
                }
                else if (Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip")))
                {
                    Directory.Delete(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId + ".zip"), true);
                }
                // The fileId folder holding the chunks is also removed recursively, so both
                // layouts are cleared in one call.
                if (Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId ?? "")))
                {
                    Directory.Delete(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, fileId ?? ""), true);
                }
                // True means every delete that was attempted succeeded; any exception is logged
                // and gives false.
                return true;
            }
            catch(Exception ex)
            {
                _logger.LogWarning(ex, "error while deleting extracted file");
                return false;
            }
        }
        return false;
    }

    public async Task<bool> DeleteStudyMaterial(string fileId, string courseId)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default";
        try
        {
            // Proceeds when either the raw or the processed PDF exists, then deletes each copy
            // that is present. If the second delete throws, false comes back even though the first
            // copy is already gone.
            if (File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, phoneNumber, courseId, fileId + ".pdf"))||File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH,phoneNumber,courseId, fileId + ".pdf")))
            {

                try
                {
                    if (File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH, phoneNumber, courseId, fileId + ".pdf")))
                    {
                        File.Delete(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PATH,phoneNumber, courseId, fileId + ".pdf"));
                    }
                    if (File.Exists(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH, phoneNumber, courseId, fileId + ".pdf")))
                    {
                        File.Delete(Path.Combine(PlatformStorage.BASE_STUDY_MATERIAL_PROCESSED_PATH,phoneNumber,courseId, fileId + ".pdf"));
                    }
                    return true;
                }
                catch(Exception ex)
                {
                    _logger.LogWarning(ex, "error while study material");
                    return false;
                }
            }
            return false;
        }
        catch(Exception ex)
        {
            Console.WriteLine(ex.Message);
            _logger.LogWarning(ex, "error while study material");
        }
        return false;
    }

    /// <summary>
    /// True only when the extracted fileId folder holds at least one file but fewer than
    /// totalChunksCount. With totalChunksCount 10, 4 files gives true, while 0 or 10 files give
    /// false. With the default of 0 the result is always false.
    /// </summary>
    public async Task<bool> DoThisVideoPendingFileExist(string FileId , string courseId , string extenstnion , int totalChunksCount = 0)
    {
        var dbInstance = await dbFactory.GetDatabaseInstance();
        var userInfo = await dbInstance.GetUserInfoAsync();
        var phoneNumber = userInfo?.personal_info?.mobile ?? "default";
        if (Directory.Exists(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, FileId ?? "")))
        {
            var count = Directory.GetFiles(Path.Combine(PlatformStorage.BASE_EXTRACTED_PATH, phoneNumber, courseId, FileId ?? "")).Length;
            if (count > 0 && count < totalChunksCount)
            {
                return true;
            }
            return false;
        }
        return false;
    }
}
