/*
 * Lazily derives settings from the running platform and the build's bundle identifier, caching
 * each in a static field on first read. Later reads return the cached value without re-evaluating.
 * The path and OS getters throw NotImplementedException on platforms they do not list. Because
 * nothing is cached in that case, every later read throws again.
 */
using System;
using GameCommon.Data;
using UnityEngine;



public static class CommonConst
{
	static string _userDataBasePath;
	public static string UserDataBasePath
	{
		get
		{
			if(_userDataBasePath == null)
			{
				switch(Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
					case RuntimePlatform.Android:
					case RuntimePlatform.OSXEditor:
                        _userDataBasePath = Application.persistentDataPath + "/";
						break;

					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.WindowsPlayer:
						// On Windows, this resolves to the parent of the Assets data folder rather
						// than the persistent data folder.
						_userDataBasePath = Application.dataPath + "/../";
						break;

					default:
						throw new NotImplementedException("platform not implemented");
				}
			}

			return _userDataBasePath;
		}
	}

    static MarketType? _marketType;
    public static MarketType MarketType
    {
        get
        {
            if(_marketType == null)
            {
                // Bundle ids not listed here fall to MarketType.None instead of throwing, so
                // unknown builds still start.
                switch(BuildSetting.BundleId)
                {
                    case "com.pelvedex.saladbowl_4kakao":
                    case "com.pelvedex.saladbowl.global.aos":
                        _marketType = MarketType.GoogleMarket;
                        break;
                    case "com.pelvedex.saladbowl4kakao":
                    case "com.pelvedex.saladbowl.global.ios":
                        _marketType = MarketType.AppStore;
                        break;
                    default:
                        _marketType = MarketType.None;
                        break;
                }
            }

            return _marketType.Value;
        }
    }

    static OsType? _osType;
    public static OsType OsType
    {
        get
        {
            if(_osType == null)
            {
                switch(Application.platform)
                {
                    case RuntimePlatform.Android:
                        _osType = OsType.Aos;
                        break;

                    case RuntimePlatform.IPhonePlayer:
                    case RuntimePlatform.OSXEditor:
                        _osType = OsType.Ios;
                        break;

                    case RuntimePlatform.WindowsEditor:
                    case RuntimePlatform.WindowsPlayer:
                        _osType = OsType.Mac;
                        break;

                    default:
                        throw new NotImplementedException("platform not implemented");
                }
            }

            return _osType.Value;
        }
    }

    static SystemProfile? _systemProfile;
    public static SystemProfile SystemProfile
    {
        get
        {
            // Nothing else here assigns this field, so the property always yields
            // SystemProfile.Normal.
            if(_systemProfile == null)
            {
                _systemProfile = SystemProfile.Normal;
            }

            return _systemProfile.Value;
        }
    }

    static string _versionString;
    public static string VersionString
    {
        get
        {
            // The null-coalescing assignment caches on first read; for example, AppVersion "1.2"
            // with BuildNumber 345 gives "1.2.345".
            return _versionString ?? (_versionString = Version.AppVersion + "." + Version.BuildNumber);
        }
    }

    static bool? _isDevApp;
    public static bool IsDevApp
    {
        get
        {
            if (_isDevApp == null)
            {
                // A prefix test: any bundle id that begins with this string counts as a
                // development app.
                _isDevApp = BuildSetting.BundleId.StartsWith("com.saladbowl.dfs4");
            }

            return (bool)_isDevApp;
        }
    }
}
