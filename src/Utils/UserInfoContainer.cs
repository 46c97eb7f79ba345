/*
 * Keeps the session data in plain fields: each getter returns what its update last set, or null
 * before any update. An update stores the reference it is given, and a delete clears only its own
 * field. MainTestViewModel fills the external token, list URL and login URL.
 */
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.Utils;

/// <summary>
/// The signed-in user's data held in memory for the app's lifetime (a DI singleton): the profile,
/// the latest mirror test, and the external site's URL, login URL and token.
/// </summary>
public interface IUserInfoContainer
{
    UserInfo? getUserInfo();
    void updateUserInfo(UserInfo? userInfo);
    void deleteUserInfo();
    MirrorTestInfo? getMirrorTestInfo();
    void updateMirrorTestInfo(MirrorTestInfo? mirrorTestInfo);
    void deleteMirrorTestInfo();
    string? getExternalUrl();
    void updateExternalUrl(string? url);
    string? getExternalLoginUrl();
    void updateExternalLoginUrl(string? url);
    string? getExternalToken();
    void updateExternalToken(string? token);
}

public class UserInfoContainer : IUserInfoContainer
{
    private UserInfo? userInfo;
    private MirrorTestInfo? mirrorTestInfo;
    private string? externalUrl;
    private string? externalLoginUrl;
    /// <summary>
    /// Holds the token after FetchExternalToken decodes it, removes the user's id and reverses it,
    /// not the server's raw value.
    /// </summary>
    private string? externalToken;

    public UserInfo? getUserInfo() => userInfo;

    /// <summary>
    /// Passing null here has the same effect as deleteUserInfo.
    /// </summary>
    public void updateUserInfo(UserInfo? userInfo) => this.userInfo = userInfo;

    public void deleteUserInfo() => userInfo = null;

    public MirrorTestInfo? getMirrorTestInfo() => mirrorTestInfo;

    public void updateMirrorTestInfo(MirrorTestInfo? mirrorTestInfo) => this.mirrorTestInfo = mirrorTestInfo;

    public void deleteMirrorTestInfo() => mirrorTestInfo = null;

    public string? getExternalUrl() => externalUrl;

    public void updateExternalUrl(string? url) => externalUrl = url;

    public string? getExternalLoginUrl() => externalLoginUrl;

    public void updateExternalLoginUrl(string? url) => externalLoginUrl = url;

    public string? getExternalToken() => externalToken;

    public void updateExternalToken(string? token) => externalToken = token;
}
