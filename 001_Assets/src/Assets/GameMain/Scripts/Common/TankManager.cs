/*
 * Keeps the last chosen tank id for each region in a static in-memory cache, and writes each
 * choice to PlayerPrefs under a key built from G.Uid and the region number. Both methods first
 * clear the cache whenever G.Uid differs from the one it was filled under, so entries never carry
 * across values of G.Uid.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public static class TankManager
{
    // NOTE : Uid did change but, PlayerPrefs Key could not changed.
    private static int _cachedUid;
    private static readonly Dictionary<RegionType, int> _tankIdCache = new Dictionary<RegionType, int>();

    private static void ClearCacheIfUidsAreDifferent()
    {
        if (_cachedUid != G.Uid)
        {
            _tankIdCache.Clear();
            _cachedUid = G.Uid;
        }
    }

    public static void SetTankId(RegionType regionType, int tankId)
    {
        ClearCacheIfUidsAreDifferent();
        _tankIdCache[regionType] = tankId;

        var key = string.Format("LastTankId_{0}_{1}", G.Uid, (int)regionType);
        PlayerPrefs.SetInt(key, tankId);
    }

    public static int GetTankId(RegionType regionType)
    {
        ClearCacheIfUidsAreDifferent();

        // Only SetTankId fills the cache, so ids read back from PlayerPrefs are looked up again on
        // every call.
        if (_tankIdCache.ContainsKey(regionType))
        {
            return _tankIdCache[regionType];
        }

        var key = string.Format("LastTankId_{0}_{1}", G.Uid, (int)regionType);
        if (PlayerPrefs.HasKey(key))
        {
            var tankId = PlayerPrefs.GetInt(key);
            // A stored id counts only while it is still a key in G.Uc.Tanks; a stale id falls
            // through to the main tank.
            if (G.Uc.Tanks.Any(t => t.Key == tankId))
            {
                return tankId;
            }
        }

        // The fallback is written to PlayerPrefs, so the next call finds this id there.
        PlayerPrefs.SetInt(key, G.Uc.User.MainTankId);
        return G.Uc.User.MainTankId;
    }
}
