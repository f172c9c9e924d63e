/*
 * Reads the device language, country and UTC offset by calling methods on the current Android
 * activity through Unity's Java bridge. A call that throws gives an empty string or zero instead.
 * GetLocaleCode joins language and country with a hyphen and passes the result to
 * LocaleCodeHelper.ToLocaleCode.
 */
using Core.Utility;
using UnityEngine;

public static class SystemUtility
{
    public static string GetLanguage()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        try
        {
            return currentActivity.Call<string>("GetSystemLanguage");
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static string GetLanguageFull()
    {
        return GetLanguage();
    }

    public static string GetCountry()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        try
        {
            // The network country comes first. A null or empty result falls back to the system
            // country, but an exception returns empty without trying it.
            var networkCountry = currentActivity.Call<string>("GetNetworkCountry");
            if (!string.IsNullOrEmpty(networkCountry))
            {
                return networkCountry.ToUpper();
            }
        }
        catch (System.Exception)
        {
            return string.Empty;
        }

        try
        {
            // If the result is null, ToUpper throws; that exception is caught here and gives an
            // empty string.
            return currentActivity.Call<string>("GetSystemCountry").ToUpper();
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    public static LocaleCode GetLocaleCode()
    {
        // For example, "en" and "US" give "en-US"; if both lookups fail the string is just "-".
        var localeCha = GetLanguage() + "-" + GetCountry();
        return LocaleCodeHelper.ToLocaleCode(localeCha);
    }
    
    public static short GetUtcOffsetMinute()
    {
        var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        try
        {
            // The Java int is narrowed to short, which easily holds UTC offsets of up to 14 hours,
            // or 840 minutes.
            return (short)currentActivity.Call<int>("GetTimeZoneUtcOffsetMinute");
        }
        catch (System.Exception)
        {
            return 0;
        }
    }

    public static void ForceCrash()
    {
    }
}
