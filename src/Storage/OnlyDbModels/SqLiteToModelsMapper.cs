/*
 * Converts between stored user and download rows and the app's network models. User info goes both
 * ways field by field, and on the way into the table missing optional values become false or empty
 * strings. Download records take their user id from the phone number held in the injected
 * small-data store.
 */
using LantaVia.ApiService.NetworkModels;
using LantaVia.Storage.OnlyDbModels.SqLiteModels;

namespace LantaVia.Storage.OnlyDbModels;
public class SqLiteToModelsMapper(ISmallDataStorage store)
{
    readonly ISmallDataStorage store = store;
    /// <summary>
    /// A null row gives null, so a lookup that found nothing can be passed straight through.
    /// </summary>
    public UserInfo? getUserInfoFromTable(UserInfoTable? dbModel)
    {
        if(dbModel == null)
            return null;
        return new(
            new PersonalInfo(
                    id: dbModel.Id,
                    sid: dbModel.sid,
                    username: dbModel.Username,
                    username_type: dbModel.UsernameType,
                    name: dbModel.Name,
                    email: dbModel.Email,
                    language: dbModel.Language,
                    ck: dbModel.Ck,
                    is_email_verified: dbModel.IsEmailVerified,
                    is_mobile_verified: dbModel.IsMobileVerified,
                    has_subscribed_for_updates: dbModel.HasSubscribedForUpdates,
                    is_manually_blocked: dbModel.IsManuallyBlocked,
                    is_mobile_otp_sent: dbModel.IsMobileOtpSent,
                    latest_daf_required: dbModel.LatestDafRequired,
                    mobile: dbModel.Mobile,
                    skip_email_verification: dbModel.SkipEmailVerification,
                    skip_mobile_verification: dbModel.SkipMobileVerification,
                    admission_daf_required: dbModel.AdmissionDafRequired ?? false
                )
        );
    }
    /// <summary>
    /// Requires both userInfo and its personal_info, and throws if either is null. Nullable flags
    /// become false, and email, language and name become "", so the row gets concrete values. Id,
    /// sid, ck, mobile, username, username type and mobile-verified pass through as given.
    /// </summary>
    public UserInfoTable getUserInfoTableFromInfo(UserInfo userInfo)
    {
        if(userInfo == null || userInfo.personal_info == null)
        {
            throw new Exception("userInfo con't be null");
        }
        return new()
        {
            Id = userInfo.personal_info.id,
            sid = userInfo.personal_info.sid,
            AdmissionDafRequired = userInfo.personal_info.admission_daf_required ?? false,
            Ck = userInfo.personal_info.ck,
            Email = userInfo.personal_info.email ?? "",
            HasSubscribedForUpdates = userInfo.personal_info.has_subscribed_for_updates ?? false,
            IsEmailVerified = userInfo.personal_info.is_email_verified ?? false,
            IsManuallyBlocked = userInfo.personal_info.is_manually_blocked ?? false,
            IsMobileOtpSent = userInfo.personal_info.is_mobile_otp_sent ?? false,
            IsMobileVerified = userInfo.personal_info.is_mobile_verified,
            Language = userInfo.personal_info.language ?? "",
            LatestDafRequired = userInfo.personal_info.latest_daf_required ?? false,
            Mobile = userInfo.personal_info.mobile,
            Name = userInfo.personal_info.name ?? "",
            SkipEmailVerification = userInfo.personal_info.skip_email_verification ?? false,
            SkipMobileVerification = userInfo.personal_info.skip_mobile_verification ?? false,
            Username = userInfo.personal_info.username,
            UsernameType = userInfo.personal_info.username_type
        };
    }
    /// <summary>
    /// The user id is read from the store on every call, so it reflects whatever phone number is
    /// stored at that moment.
    /// </summary>
    public async Task<DownloadedFileTable> getDownloadInfoTableFromInfo(DownloadedFileModel downloadedFile)
    {
        if(downloadedFile == null && store != null) throw new Exception("download file can't be null");
        var userId = await store?.getPhoneNumber();
        return new()
        {
            fileId = downloadedFile.Id,
            userId = userId
        };
    }
    /// <summary>
    /// With no store, a null row yields a model whose Id is the empty string.
    /// </summary>
    public DownloadedFileModel getDownloadInfoFromTable(DownloadedFileTable? downloadedFile)
    {
        if (downloadedFile == null && store != null) throw new Exception("download file can't be null");
        return new()
        {
            Id = downloadedFile?.fileId??"",
        };
    }
}
