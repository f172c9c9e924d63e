/*
 * Picks the UI locale once and supplies the matching string table and font, with every lookup
 * indexed through a single shared position in LocaleInfos. Initialize settles that index from a
 * saved preference or from device detection and then reloads strings. LoadFont or ProcessLoadFont
 * then read the font key for the same index. Downloaded translations come from
 * ProcessDownloadLocalizationData, which flips DownloadedAvailable. LoadString checks that flag
 * first, so the download must finish before strings are reloaded if those files are to be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Core.Utility;
using GameCommon.Data;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public static class LocalizationManager
{
    /// <summary>
    /// LangKey is compared against LocaleCode.ToKeyString and also names the string files. FontKey
    /// selects the font asset. LangCode433 is the per-locale integer that GetLangCode433 returns.
    /// </summary>
    public struct LocaleInfo
    {
        public string LangKey;
        public string FontKey;
        public int LangCode433;
    }

    /// <summary>
    /// Order matters: entry 0 (en-US) is the fallback when no key matches. German, French, Spanish
    /// and Russian share the English font.
    /// </summary>
    public static List<LocaleInfo> LocaleInfos = new List<LocaleInfo>
    {
        new LocaleInfo {LangKey = "en-US", FontKey = "English", LangCode433 = 3},
        new LocaleInfo {LangKey = "ko-KR", FontKey = "Korean", LangCode433 = 2},
        new LocaleInfo {LangKey = "ja-JP", FontKey = "Japanese", LangCode433 = 8},
        new LocaleInfo {LangKey = "zh-CN", FontKey = "SimplifiedChinese", LangCode433 = 6},
        new LocaleInfo {LangKey = "zh-TW", FontKey = "TraditionalChinese", LangCode433 = 7},
        new LocaleInfo {LangKey = "de-DE", FontKey = "English", LangCode433 = 10},
        new LocaleInfo {LangKey = "fr-FR", FontKey = "English", LangCode433 = 9},
        new LocaleInfo {LangKey = "es-ES", FontKey = "English", LangCode433 = 14},
        new LocaleInfo {LangKey = "ru-RU", FontKey = "English", LangCode433 = 1},
        new LocaleInfo {LangKey = "th-TH", FontKey = "Thai", LangCode433 = 15},
    };

    /// <summary>
    /// Starts at 0 and is changed only by Initialize. Every getter below reads the entry at this
    /// position.
    /// </summary>
    private static int _currentLocaleIndex;

    /// <summary>
    /// A saved "Locale" preference wins over device detection. TalkSequence and SpineMovieSubtitle
    /// are reset only after the new table is loaded.
    /// </summary>
    public static void Initialize()
    {
        LocaleCode localeCode = PlayerPrefs.GetString("Locale").ToLocaleCode();
        if (localeCode == LocaleCode.None)
        {
            localeCode = DetectLocaleCode();
        }

        // 지원언어 검색해보고 지원언어 중 하나를 선택한다.
        _currentLocaleIndex = 0;
        var langKey = localeCode.ToKeyString();
        for (var i = 0; i < LocaleInfos.Count; i++)
        {
            if (LocaleInfos[i].LangKey == langKey)
            {
                _currentLocaleIndex = i;
                break;
            }
        }

        LoadString();
        TalkSequence.Reset();
        SpineMovieSubtitle.Reset();
    }

    /// <summary>
    /// Gives the two-letter system language, except that Chinese is split into lowercase "zh-tw" or
    /// "zh-cn", unlike the mixed-case LangKey values. It chooses Traditional when Unity reports
    /// ChineseTraditional or when the full tag starts with "zh-Hant".
    /// </summary>
    public static string GetLanguage()
    {
        var lang = SystemUtility.GetLanguage();

        if (lang == "zh")
        {
            lang = Application.systemLanguage == SystemLanguage.ChineseTraditional ||
                   SystemUtility.GetLanguageFull().StartsWith("zh-Hant")
                ? "zh-tw"
                : "zh-cn";
        }

        return lang;
    }

    /// <summary>
    /// Asks the platform for a locale first. If that yields none, it matches the two-letter
    /// language against the first two characters of each LangKey, and the first hit wins, so "de"
    /// becomes de-DE.
    /// </summary>
    private static LocaleCode DetectLocaleCode()
    {
        Debug.Log("Sys.Country:" + SystemUtility.GetCountry());
        Debug.Log("Sys.Language:" + SystemUtility.GetLanguage() + ", " + SystemUtility.GetLanguageFull());
        Debug.Log("App.Language: " + Application.systemLanguage);

        var localeCode = SystemUtility.GetLocaleCode();
        if (localeCode == LocaleCode.None)
        {
            var lang = SystemUtility.GetLanguage();

            if (lang == "zh")
            {
                localeCode = Application.systemLanguage == SystemLanguage.ChineseTraditional ||
                             SystemUtility.GetLanguageFull().StartsWith("zh-Hant")
                    ? LocaleCode.zh_TW
                    : LocaleCode.zh_CN;
            }
            else
            {
                foreach (var info in LocaleInfos)
                {
                    if (lang == info.LangKey.Substring(0, 2))
                    {
                        localeCode = info.LangKey.ToLocaleCode();
                        break;
                    }
                }
            }
        }

        // 지원언어 검색해보고 지원언어 중 하나를 선택한다.
        switch (localeCode)
        {
            case LocaleCode.th_TH:
            case LocaleCode.ko_KR:
            case LocaleCode.zh_TW:
            case LocaleCode.en_US:
            case LocaleCode.ja_JP:
            case LocaleCode.zh_CN:
                return localeCode;
            default:
                return LocaleCode.en_US;
        }
    }

    /// <summary>
    /// Sources are tried in priority order: the downloaded file (never used for ko-KR), then a
    /// bundled .zb file, then Resources. If the Resources asset is missing too, the existing table
    /// is left as it was.
    /// </summary>
    public static void LoadString()
    {
        if (DownloadedAvailable && GetLangKey() != "ko-KR")
        {
            var jsonText = File.ReadAllText(Path.Combine(DownloadedLocalizationPath, string.Format("String@{0}.txt", GetLangKey())));
            Nls.DefaultTranslationTable = new TranslationTable();
            Nls.DefaultTranslationTable.LoadTableFromText(jsonText);
        }
        else
        {
            // AssetBundle인 경우 zb 파일에서 번역 파일 로드
            var versionNumber = PlayerPrefs.GetInt("FGID:" + CommonConst.VersionString);
            // The bundle path is used only when asset bundles are enabled and a positive number is
            // stored under the "FGID:" key for the current version string.
            var isUseAssetBundle = BuildSetting.UseAssetBundle && versionNumber > 0;
            if (isUseAssetBundle == true)
            {
                var zoneKey = string.Format("String@{0}", GetLangKey());
                var zoneFilePath = System.IO.Path.Combine(AssetBundleLoader.DataPath, string.Format("Data_{0}.zb", zoneKey));
                if (File.Exists(zoneFilePath) == true)
                {
                    var fileStream = File.Open(zoneFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    var stream = ResourceManager.CreateCryptoAesReadInflatedStream(zoneKey, fileStream);
                    Nls.DefaultTranslationTable = JsonHelper.DeserializeObjectFromData<TranslationTable>(stream, JsonUnityHelper.DeserializerSettings);
                    // Returning here skips the Resources fallback. If the .zb file does not exist,
                    // control drops through to Resources instead.
                    return;
                }
            }

            var textAsset = Resources.Load<TextAsset>("Localization/String@" + GetLangKey());
            if (textAsset != null)
            {
                Nls.DefaultTranslationTable = new TranslationTable();
                Nls.DefaultTranslationTable.LoadTableFromText(textAsset.text);
            }
        }
    }

    /// <summary>
    /// Korean, English and Thai load from the Resources root, and other fonts load from "Font/".
    /// For example, Japanese loads "Font/JapaneseText". Korean returns early when no font is set
    /// yet.
    /// </summary>
    public static void LoadFont()
    {
        var fontName = GetFontKey() + "Text";

        if (GetFontKey() == "Korean" && UiManager.LocalizationTextFont == null)
        {
            //reload일때 korean이면 안해도 됨
            return;
        }

        if (GetFontKey() == "Korean" || GetFontKey() == "English" || GetFontKey() == "Thai")
        {
            UiManager.LocalizationTextFont = Resources.Load<UIFont>(fontName);
        }
        else
        {
            UiManager.LocalizationTextFont = Resources.Load<UIFont>("Font/" + fontName);
        }
    }

    /// <summary>
    /// Same choices as LoadFont, but fonts outside the Resources root are fetched through
    /// G.ResourceManager. The caller waits on that coroutine before the result is assigned.
    /// </summary>
    public static IEnumerator ProcessLoadFont()
    {
        var fontName = GetFontKey() + "Text";

        if (GetFontKey() == "Korean" && UiManager.LocalizationTextFont == null)
        {
            // reload일때 korean이면 안해도 됨
            yield break;
        }

        if (GetFontKey() == "Korean" || GetFontKey() == "English" || GetFontKey() == "Thai")
        {
            UiManager.LocalizationTextFont = Resources.Load<UIFont>(fontName);
            yield break;
        }

        var arg = new ResourceRequest<UIFont> { Id = fontName };
        yield return G.ApplicationComponent.StartCoroutine(G.ResourceManager.ProcessLoadFont(arg));
        UiManager.LocalizationTextFont = arg.Result;
    }

    public static string GetLangKey()
    {
        return LocaleInfos[_currentLocaleIndex].LangKey;
    }

    public static string GetFontKey()
    {
        return LocaleInfos[_currentLocaleIndex].FontKey;
    }

    public static int GetLangCode433()
    {
        return LocaleInfos[_currentLocaleIndex].LangCode433;
    }

    /// <summary>
    /// Stored as 0 or 1 and defaults to false when the preference was never written.
    /// </summary>
    public static bool UseDownloadLocalization
    {
        get { return PlayerPrefs.GetInt("DownloadLocalization", 0) != 0; }
        set { PlayerPrefs.SetInt("DownloadLocalization", value ? 1 : 0); }
    }
    
    /// <summary>
    /// Becomes true only at the end of a download pass, either when the versions already match or
    /// after extraction. Any early exit leaves it unchanged.
    /// </summary>
    public static bool DownloadedAvailable { get; private set; }
    
    public static string DownloadedLocalizationPath { get { return CommonConst.UserDataBasePath + "Localization/"; } }
    
    /// <summary>
    /// Compares the trimmed local Localization.txt with the remote one and downloads the zip only
    /// when they differ. A missing local file reads as empty, and the remote text is known to be
    /// non-empty, so a first run always downloads.
    /// </summary>
    public static IEnumerator ProcessDownloadLocalizationData(string url)
    {
        var versionUrl = string.Format("{0}/Localization.txt", url);
        var versionFilePath = DownloadedLocalizationPath + "Localization.txt";
        
        var localVersion = string.Empty;
        if (File.Exists(versionFilePath))
        {
            localVersion = File.ReadAllText(versionFilePath).Trim();
        }

        var remoteVersion = string.Empty;
        using (var www = new WWW(versionUrl))
        {
            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error != null || string.IsNullOrEmpty(www.text))
            {
                yield break;
            }

            remoteVersion = www.text.Trim();
        }

        if (localVersion != remoteVersion)
        {
            var dataUrl = string.Format("{0}/Localization.zip", url);
            
            byte[] data;
            using (var www = new WWW(dataUrl))
            {
                while (!www.isDone)
                {
                    yield return null;
                }
                
                if (www.error != null || www.bytes.Length == 0)
                {
                    yield break;
                }
                
                data = www.bytes;
            }

            Directory.CreateDirectory(DownloadedLocalizationPath);
            
            // Adding the trailing separator keeps the prefix test from accepting a sibling folder
            // such as "Localization2".
            var basePath = Path.GetFullPath(DownloadedLocalizationPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            
            byte[] buffer = new byte[4096];
            using (var zipFile = new ZipFile(new MemoryStream(data)))
            {
                foreach (ZipEntry entry in zipFile)
                {
                    // Each entry is resolved to a full path and skipped if it lands outside the
                    // base folder. For example, "../x.txt" is skipped.
                    string entryLocalName = Path.GetFullPath(DownloadedLocalizationPath + entry.Name);
                    if (!entryLocalName.StartsWith(basePath, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // File.Create overwrites any existing file, and the one 4096-byte buffer is
                    // reused for every entry.
                    using (FileStream streamWriter = File.Create(entryLocalName))
                    {
                        StreamUtils.Copy(zipFile.GetInputStream(entry), streamWriter, buffer);
                    }
                }
            }
            
            // The version is written only after every entry is extracted. If extraction throws,
            // the old version stays on disk and the next pass downloads again.
            File.WriteAllText(versionFilePath, remoteVersion);
        }
        
        DownloadedAvailable = true;
    }
}
