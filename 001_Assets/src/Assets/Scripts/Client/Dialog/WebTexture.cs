/*
 * Shows an image from a URL on this object's UITexture. Setting Url first tries a static in-memory
 * LRU cache. Otherwise it shows the error texture as a placeholder and starts a download when the
 * object is active. OnEnable restarts the load whenever the completed URL lags behind the current
 * one. The download loads "Res:" ids through the resource manager. Other URLs try an unexpired
 * file cache, then the network, and save the result to both caches. A coroutine whose URL has been
 * replaced in the meantime stops without touching the texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Common.Logging;
using Core;
using Core.Utility;
using UnityEngine;

public class WebTexture : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; it hashes URLs into cache file names and preference keys.
    /// </summary>
    private static readonly SHA256 _sha256Managed = new SHA256Managed();

    public Texture ErrorTexture;

    public UISprite LoadingIcon;
    public bool UseCacheMemory;
    /// <summary>
    /// Maximum age, in hours, of a cache file, measured from the time stored in PlayerPrefs.
    /// </summary>
    public int CacheFileExpireHours = 24;
    public bool UseCacheFile;

    private string _url;
    /// <summary>
    /// URL whose load last finished, whether it succeeded or failed; OnEnable compares it with
    /// _url.
    /// </summary>
    private string _completedUrl;

    /// <summary>
    /// Static, so all WebTexture instances share these 16 entries.
    /// </summary>
    private static readonly LeastRecentlyUsedCache<string, Texture2D> _webTextureCache = new LeastRecentlyUsedCache<string, Texture2D>(16);

    public string Url
    {
        get { return _url; }
        set
        {
            // Assigning the same URL again does nothing, so it never triggers a reload.
            if (_url != value)
            {
                _url = value;
                if (TryLoadFromCacheMemory())
                    return;

                if (ErrorTexture != null)
                    GetComponent<UITexture>().mainTexture = ErrorTexture;

                // A coroutine cannot start on an inactive object. In that case OnEnable starts the
                // load later, because _completedUrl still differs from _url.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(ProcessDownloadTexture(value));
            }
        }
    }

    protected void OnEnable()
    {
        // This also runs for a null or empty URL; ProcessDownloadTexture then returns at once.
        if (_url != _completedUrl)
            StartCoroutine(ProcessDownloadTexture(_url));
    }

    private bool TryLoadFromCacheMemory()
    {
        if (!UseCacheMemory)
            return false;

        if (string.IsNullOrEmpty(_url))
            return false;

        Texture2D texture;
        if (!_webTextureCache.TryGetValue(_url, out texture))
            return false;

        GetComponent<UITexture>().mainTexture = texture;

        _completedUrl = _url;
        return true;
    }

    private void SaveToCacheMemory(string url, Texture2D texture)
    {
        if (!UseCacheMemory)
            return;

        _webTextureCache.Set(url, texture);
    }

    /// <summary>
    /// The URL's UTF-16 bytes are hashed and turned into hex without dashes, so the 32-byte SHA-256
    /// digest becomes a 64-character name.
    /// </summary>
    private static string GetEncodedUrl(string url)
    {
        var bytes = _sha256Managed.ComputeHash(Encoding.Unicode.GetBytes(url));
        return BitConverter.ToString(bytes).Replace("-", string.Empty);
    }

    private static string GetPreferenceKey(string encodedUrl)
    {
        return "WebTexture_" + encodedUrl;
    }

    private static string GetFileUrl(string encodedUrl)
    {
        return CommonConst.UserDataBasePath + "/WebTexture/" + encodedUrl;
    }

    /// <summary>
    /// A missing timestamp counts as expired. For example, with CacheFileExpireHours at 24, a file
    /// saved 25 hours ago is expired and one saved 23 hours ago is not.
    /// </summary>
    private bool CacheFileExpired(string encodedUrl)
    {
        string time = PlayerPrefs.GetString(GetPreferenceKey(encodedUrl), null);
        if (string.IsNullOrEmpty(time))
            return true;

        DateTime cachedTime = DateTime.Parse(time, CultureInfo.InvariantCulture);
        return (Clock.ServiceNow - cachedTime).TotalHours > CacheFileExpireHours;
    }

    private void SaveToCacheFile(string url, byte[] bytes)
    {
        if (!UseCacheFile)
            return;

        string encodedUrl = GetEncodedUrl(url);
        string fileUrl = GetFileUrl(encodedUrl);
        string directoryName = Path.GetDirectoryName(fileUrl);
        if (string.IsNullOrEmpty(directoryName))
            return;

        try
        {
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            File.WriteAllBytes(fileUrl, bytes);
        }
        catch (Exception ex)
        {
            G.Logger.Warn("Webtexture 캐시 생성중에 예외가 발생했습니다", ex);
        }

        // Written in the invariant culture so CacheFileExpired can parse it back.
        PlayerPrefs.SetString(GetPreferenceKey(encodedUrl), Clock.ServiceNow.ToString(CultureInfo.InvariantCulture));
    }

    private IEnumerator ProcessDownloadTexture(string url)
    {
        if (string.IsNullOrEmpty(url))
            yield break;

        if (LoadingIcon != null)
            LoadingIcon.gameObject.SetActive(true);

        if (url.StartsWith("Res:"))
        {
            // The four-character "Res:" prefix is stripped and the rest is the resource id. A null
            // result falls back to ErrorTexture.
            var arg = new ResourceRequest<Texture2D>(){Id = url.Substring(4)};
            yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(arg, true));
            GetComponent<UITexture>().mainTexture = arg.Result ?? ErrorTexture;
        }
        else
        {
            // A small placeholder that LoadImageIntoTexture fills with the downloaded image.
            var texture = new Texture2D(4 , 4 , TextureFormat.DXT1 , false);

            if (UseCacheFile)
            {
                string encodedUrl = GetEncodedUrl(url);
                if (!CacheFileExpired(encodedUrl))
                {
                    var cacheLoader = new WWW("file://" + GetFileUrl(encodedUrl));
                    while (!cacheLoader.isDone)
                        yield return null;

                    // If Url changed while this read was running, a newer coroutine now owns the
                    // texture and loading icon, so this one quits.
                    if (url != _url) // 이전 요청에대한 응답
                        yield break;

                    // A read error here falls through to the network download below.
                    if (string.IsNullOrEmpty(cacheLoader.error))
                    {
                        cacheLoader.LoadImageIntoTexture(texture);
                        GetComponent<UITexture>().mainTexture = texture;
                        _completedUrl = url;
                        SaveToCacheMemory(url, texture);

                        if (LoadingIcon != null)
                            LoadingIcon.gameObject.SetActive(false);

                        yield break;
                    }
                }
            }

            var loader = new WWW(url);
            while (!loader.isDone)
                yield return null;

            if (url != _url)
                yield break;

            // On a network error the texture changes only if an ErrorTexture is assigned.
            if (string.IsNullOrEmpty(loader.error))
            {
                loader.LoadImageIntoTexture(texture);
                GetComponent<UITexture>().mainTexture = texture;

                SaveToCacheMemory(url, texture);
                SaveToCacheFile(url, loader.bytes);
            }
            else if (ErrorTexture != null)
                GetComponent<UITexture>().mainTexture = ErrorTexture;
        }

        if (LoadingIcon != null)
            LoadingIcon.gameObject.SetActive(false);

        // Set after both success and failure, so OnEnable does not retry a failed URL.
        _completedUrl = url;
    }
}
