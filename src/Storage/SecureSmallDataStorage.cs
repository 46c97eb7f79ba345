/*
 * Keeps small per-device values in the platform SecureStorage, each under a fixed string key.
 * These are the auth token, device id, phone number, a value under ck, the current video and study
 * material ids, two hardware-id flags and the last log-sent time. Getters hand back the stored
 * string, which is null when the key was never set. Setters wrap their call in a catch that
 * returns false.
 */
using Microsoft.Extensions.Logging;
using LantaVia.Storage.OnlyDbModels;

namespace LantaVia.Storage;
public class SecureSmallDataStorage : ISmallDataStorage
{
    public void ClearStorage()
    {
        // Removes every entry this app keeps in SecureStorage, not only the keys used in this
        // class.
        SecureStorage.RemoveAll();
    }

    public async Task<bool> doesMoterboardIdWork()
    {
        try
        {
            var returnValue = await SecureStorage.GetAsync("doesMotherboardIdWork");
            // The flag reads true unless the stored value is exactly "No". A missing key gives
            // null, the ?? turns that into false, and the negation makes it true; only a failed
            // read returns false.
            return !(returnValue?.Equals("No")??false);
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    public async Task<bool> setDoesMoterboardIdWork(bool status)
    {
        try
        {
            // Stored as the text Yes or No; the getter only looks for No.
            await SecureStorage.SetAsync("doesMotherboardIdWork", status ? "Yes" : "No");
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public async Task<bool> storeCurrentPlayingVideoId(string videoId)
    {
        try
        {
            await SecureStorage.SetAsync("videoId", videoId);
            return true;
        }
        catch (Exception ex)
        {

            return false;
        }
    }

    public async Task<string> getCk()
    {

        var ck = await SecureStorage.GetAsync("ck");
        return ck;
    }

    public async Task<string> getCurrentPlayingVideoId()
    {
        var videoId = await SecureStorage.GetAsync("videoId");
        return videoId;
    }

    public async Task<string> GetDeviceId()
    {
        var token = await SecureStorage.GetAsync("DeviceId");
        return token;
    }

    public async Task<string> getPhoneNumber()
    {
        var phoneNumber = await SecureStorage.GetAsync("phoneNumber");
        return phoneNumber;
    }

    public async Task<string> GetToken()
    {
        var token = await SecureStorage.GetAsync("AuthToken");
        return token;
    }

    public bool storeck(string ck)
    {
        try
        {
            SecureStorage.SetAsync("ck", ck);
            return true;
        }
        catch (Exception ex)
        {

            return false;
        }
    }

    public bool StoreDeviceId(string Token)
    {
        try
        {
            SecureStorage.SetAsync("DeviceId", Token);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public bool storePhoneNumber(string PhoneNumber)
    {
        try
        {
            SecureStorage.SetAsync("phoneNumber", PhoneNumber);
            return true;
        }
        catch (Exception ex)
        {

            return false;
        }
    }

    public async Task<bool> StoreToken(string Token)
    {
        try
        {
            await SecureStorage.SetAsync("AuthToken", Token);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public async Task<bool> storeCurrentOpenStudyMaterialId(string studyMaterialId)
    {
        try
        {
            await SecureStorage.SetAsync("studyMaterialId", studyMaterialId);
            return true;
        }
        catch (Exception ex)
        {

            return false;
        }
    }

    public async Task<string> getCurrentOpenStudyMaterialId()
    {
        var token = await SecureStorage.GetAsync("studyMaterialId");
        return token;
    }

    public async Task<bool> doesProcessorIdWork()
    {
        try
        {
            var returnValue = await SecureStorage.GetAsync("doesProcessorWork");
            // Same rule as doesMoterboardIdWork under its own key: true unless the stored text is
            // No, and false if the read throws.
            return !(returnValue?.Equals("No")??false);
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    public async Task<bool> setDoesProcessorIdWork(bool status)
    {
        try
        {
            await SecureStorage.SetAsync("doesProcessorWork", status ? "Yes" : "No");
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public async Task<bool> storeLastLogSent(DateTime dateTime)
    {
        try
        {
            // Saved to the second with no time zone, in the same pattern getLastLogSent parses, so
            // the two must change together.
            await SecureStorage.SetAsync("lastLogSentTime", dateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public async Task<DateTime?> getLastLogSent()
    {
        try
        {
            var lastTimeOfLogSent = await SecureStorage.GetAsync("lastLogSentTime");
            // An absent or empty value means no send time has been stored yet, and gives null.
            if (lastTimeOfLogSent == null || lastTimeOfLogSent.Length == 0)
                return null;
            // A null provider means the current culture is used, and the result has
            // DateTimeKind.Unspecified. Text that doesn't parse falls to the catch and gives null.
            DateTime deserialized = DateTime.ParseExact(lastTimeOfLogSent,"yyyy-MM-dd HH:mm:ss",null);
            return deserialized;
        }
        catch (Exception ex)
        {
            return null;

        }
    }
}
