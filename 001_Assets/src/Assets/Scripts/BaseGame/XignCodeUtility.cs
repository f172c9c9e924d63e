// The XignCode anti-cheat service. It does nothing here: no cookie is made for the server's seed (so none is
// reported) and the user info goes nowhere.
public static class XignCodeUtility
{
    public static string GetXignCodeCookie2(string seed)
    {
        return null;
    }

    public static void SetXignCodeUserInfo(string userInfo)
    {
    }
}
