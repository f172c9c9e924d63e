/*
 * Diffs a user's current friend list against the copy saved in PlayerPrefs. Load keeps the
 * per-user key and the new sorted JSON in static fields, and Save writes exactly that pair, so
 * Save must follow a Load for the same user.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using Newtonsoft.Json;
using UnityEngine;

public static class AuthFriendListCache
{
    private static string _key;
    private static string _newData;

    public static bool Load(int uid, int serverDataHash, IEnumerable<string> authFriendList, out int newDataHash, out List<string> addedFriends, out List<string> deletedFriends)
    {
        _key = "AuthFriendListCache_" + uid;

        // Sorting first makes the JSON, and so its hash, independent of input order: [b, a] and
        // [a, b] give the same string.
        var orderedFriendList = authFriendList.OrderBy(x => x).ToList();
        _newData = JsonConvert.SerializeObject(orderedFriendList);
        newDataHash = Djb2Hash.GetPositiveHash(_newData);

        var cachedData = PlayerPrefs.GetString(_key);
        var cachedDataHash = Djb2Hash.GetPositiveHash(cachedData);

        // The diff is only trusted when the stored copy's hash matches the server's; otherwise
        // both lists come back empty and Load returns false.
        if (cachedDataHash == 0 || cachedDataHash != serverDataHash)
        {
            addedFriends = new List<string>();
            deletedFriends = new List<string>();
            return false;
        }

        var cachedFriendList = JsonConvert.DeserializeObject<List<string>>(cachedData);

        var savedSet = new HashSet<string>(cachedFriendList);
        var authSet = new HashSet<string>(orderedFriendList);

        var added = new HashSet<string>(authSet);
        added.ExceptWith(savedSet);
        addedFriends = new List<string>(added);

        var deleted = new HashSet<string>(savedSet);
        deleted.ExceptWith(authSet);
        deletedFriends = new List<string>(deleted);

        return true;
    }

    public static void Save()
    {
        PlayerPrefs.SetString(_key, _newData);
        PlayerPrefs.Save();
    }
}
