using System;
using System.Linq;
using UnityEngine;

// The device permissions the game asks for (Android runtime permissions). Here nothing is granted until the game asks
// for it with GrantPermission; the grant is kept in PlayerPrefs and PermissionRequestCallback gets the number of
// permissions granted by the request.
public class PermissionGranter
{
    public const string GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";
    public const string READ_PHONE_STATE = "android.permission.READ_PHONE_STATE";
    public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

    private const string PrefsPrefix = "PermissionGranter.";

    private static readonly PermissionGranter _instance = new PermissionGranter();

    public static PermissionGranter Instance
    {
        get { return _instance; }
    }

    public event Action<int> PermissionRequestCallback;

    public static bool IsGranted(string permission)
    {
        return PlayerPrefs.GetInt(PrefsPrefix + permission, 0) != 0;
    }

    // permissions: one permission or several joined by '|'.
    public static void GrantPermission(string permissions)
    {
        var names = (permissions ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Trim()).ToArray();
        foreach (var name in names)
        {
            PlayerPrefs.SetInt(PrefsPrefix + name, 1);
        }
        PlayerPrefs.Save();

        var callback = _instance.PermissionRequestCallback;
        if (callback != null)
        {
            callback(names.Length);
        }
    }
}
