/*
 * Small values the app stores: the sign-in token, phone number and device id, the flags saying
 * which hardware id works, the video or study material now open and the last log time.
 * UniqueIdHelper reads the flags and the device id and stores a new device id; ApiClient's handler
 * reads the token for each request.
 */
namespace LantaVia.Storage;

public interface ISmallDataStorage
{
    void ClearStorage();
    Task<bool> doesMoterboardIdWork();
    Task<bool> setDoesMoterboardIdWork(bool status);
    Task<bool> doesProcessorIdWork();
    Task<bool> setDoesProcessorIdWork(bool status);
    Task<string> getPhoneNumber();
    bool storePhoneNumber(string PhoneNumber);
    Task<string> getCk();
    bool storeck(string ck);
    Task<string> GetToken();
    Task<bool> StoreToken(string Token);
    Task<bool> storeCurrentPlayingVideoId(string videoId);
    Task<string> getCurrentPlayingVideoId();
    Task<bool> storeCurrentOpenStudyMaterialId(string studyMaterialId);
    Task<string> getCurrentOpenStudyMaterialId();
    Task<bool> storeLastLogSent(DateTime dateTime);
    Task<DateTime?> getLastLogSent();
    Task<string> GetDeviceId();
    bool StoreDeviceId(string Token);
}
