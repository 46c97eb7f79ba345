/*
 * Keeps the auth token in platform Preferences rather than SecureStorage. GetToken returns null
 * when the key is absent, and ClearStorage wipes every preference of the app, not only the token.
 */
namespace LantaVia.Storage;

public class SmallDataStorage
{
    public void ClearStorage()
    {
        Preferences.Clear();
    }
    public string GetToken()
    {
        if(Preferences.ContainsKey("AuthToken")) return Preferences.Get("AuthToken", string.Empty);
        else return null;
    }

    public bool StoreToken(string Token)
    {
        try
        {
            Preferences.Set("AuthToken", Token);
            return true;
        }
        catch(Exception ex)
        {
            Console.Write(ex.Message);
            return false;
        }
    }
}
