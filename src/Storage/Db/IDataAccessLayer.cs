/*
 * Local database access for the signed-in user's profile and for the records of downloaded files;
 * each write or delete reports success as a bool.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Storage.OnlyDbModels;

namespace LantaVia.Storage.Db;

public interface IDataAccessLayer
{
    Task<UserInfo> GetUserInfoAsync();
    Task<bool> DeleteUserInfoAsync();
    Task<bool> SavePersonalInfoAsync(UserInfo userInfo);
    Task<bool> SaveDownloadedFileInfoAsync(DownloadedFileModel downloadedFile);
    Task<bool> DeleteDownloadedFileInfoAsync(string fileId, string userId);
    Task<List<DownloadedFileModel>> DownloadedFilesListAsync();
}
