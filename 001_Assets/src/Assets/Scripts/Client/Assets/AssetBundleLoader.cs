/*
 * Loads game assets from .unity3d bundle files under DataPath. Awake sizes the caches and lists
 * the bundle files, and every CanLoad check tests a name against that list. Most loaders build a
 * bundle name from a prefix and an id, then run ProcessLoadAsset: it waits until no other load
 * holds that bundle name, opens the file, takes one asset, unloads the bundle and writes the asset
 * to the request's Result (null on failure). Icons and models are cached by id. The GameResource
 * bundle instead stays open from ProcessLoadGameResourceBundle until UnloadGameResourceBundle, and
 * LoadGameResourceAsset reads from it without waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Common.Logging;
using UnityEngine;

public class AssetBundleLoader : MonoBehaviour
{
    private static readonly ILog _logger = LogManager.GetLogger("AssetBundleLoader");

    public static string DataPath { get { return CommonConst.UserDataBasePath + "Downloaded/"; } }

    public static bool IsAssetBundleUpToDated { get; set; }

    /// <summary>
    /// Bundle file names without extension, as found by the last ReloadBundleList; each CanLoad
    /// method only tests membership here.
    /// </summary>
    private HashSet<string> _assetBundleNames;
    /// <summary>
    /// Bundles kept open across calls, filled by ProcessLoadBundle and emptied by UnloadBundle;
    /// only the GameResource methods use it.
    /// </summary>
    private readonly Dictionary<string, AssetBundle> _loadedAssetBundleCaches = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// These caches are keyed by the request Id as given; the spine and texture caches below use
    /// its string form.
    /// </summary>
    private LeastRecentlyUsedCache<object, Texture2D> _characterIconCache;
    private LeastRecentlyUsedCache<object, Texture2D> _soulStoneIconCache;

    private LeastRecentlyUsedCache<object, SkeletonDataAsset> _characterFrontModelCache;
    private LeastRecentlyUsedCache<object, SkeletonDataAsset> _characterBackModelCache;
    private LeastRecentlyUsedCache<string, SkeletonDataAsset> _spineModelCache;

    private LeastRecentlyUsedCache<string, Texture2D> _texture2DCache;

    /// <summary>
    /// Audio controller objects loaded with dontDestroyOnLoad, by controller name; a later
    /// persistent request for a name already here skips loading.
    /// </summary>
    private Dictionary<string, GameObject> _reloadableAudioControllers;

    /// <summary>
    /// Names of bundles a ProcessLoadAsset coroutine is opening right now; a second request for the
    /// same name waits a frame at a time until the first one removes it.
    /// </summary>
    private HashSet<string> _loadedAssetBundles;

    protected void Awake()
    {
        // Cache capacities differ per asset kind: 64 character icons, 8 soul stone icons, 8 of
        // each model kind and 16 textures.
        _characterIconCache = new LeastRecentlyUsedCache<object, Texture2D>(64);
        _soulStoneIconCache = new LeastRecentlyUsedCache<object, Texture2D>(8);

        _characterFrontModelCache = new LeastRecentlyUsedCache<object, SkeletonDataAsset>(8);
        _characterBackModelCache = new LeastRecentlyUsedCache<object, SkeletonDataAsset>(8);
        _spineModelCache = new LeastRecentlyUsedCache<string, SkeletonDataAsset>(8);

        _texture2DCache = new LeastRecentlyUsedCache<string, Texture2D>(16);

        _reloadableAudioControllers = new Dictionary<string, GameObject>();

        _loadedAssetBundles = new HashSet<string>();

        _logger.InfoFormat("DataPath={0}", DataPath);
        _logger.InfoFormat("Application.dataPath={0}", Application.dataPath);
        _logger.InfoFormat("Application.persistentDataPath={0}", Application.persistentDataPath);

        // Scanning here means the CanLoad checks have a list from the first frame this component
        // is alive.
        ReloadBundleList();
    }

    /// <summary>
    /// A new set replaces the old one, so bundles whose files are gone drop out and files added
    /// since the last scan show up only after this runs again.
    /// </summary>
    public void ReloadBundleList()
    {
        _assetBundleNames = new HashSet<string>();

        // If the folder does not exist, the set stays empty and every CanLoad check returns false;
        // other IO exceptions are not caught.
        try
        {
            var files = Directory.GetFiles(DataPath, "*.unity3d");

            foreach (var file in files)
            {
                // For example, "CharacterIcon_12.unity3d" is listed as "CharacterIcon_12".
                var assetBundleName = Path.GetFileNameWithoutExtension(file);
                _assetBundleNames.Add(assetBundleName);
            }
        }
        catch (DirectoryNotFoundException)
        {
            // do nothing
        }
    }

    /// <summary>
    /// For id 12 this checks the name "CharacterIcon_12".
    /// </summary>
    public bool CanLoadCharacterIcon(int characterId)
    {
        var assetBundleName = "CharacterIcon_" + characterId;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// The coroutine starts at once. onLoad receives the id and the texture, or null for the
    /// texture when the load failed.
    /// </summary>
    public void LoadCharacterIconAsync(int characterId, Action<object, Texture2D> onLoad)
    {
        var arg = new ResourceRequest<Texture2D> { Id = characterId };

        StartCoroutine(ProcessLoadCharacterIcon(arg, onLoad));
    }

    /// <summary>
    /// Callers can yield on this overload and read arg.Result instead of passing a callback.
    /// </summary>
    public IEnumerator ProcessLoadCharacterIcon(ResourceRequest<Texture2D> arg)
    {
        return ProcessLoadCharacterIcon(arg, null);
    }

    /// <summary>
    /// On a cache hit the result and callback arrive before the first yield. On a miss only a
    /// non-null texture is cached, so a failed id is tried again on the next request.
    /// </summary>
    private IEnumerator ProcessLoadCharacterIcon(ResourceRequest<Texture2D> arg, Action<object, Texture2D> onLoad)
    {
        var id = arg.Id;

        Texture2D tex;
        if (_characterIconCache.TryGetValue(id, out tex))
        {
            arg.Result = tex;

            if (onLoad != null) onLoad(id, tex);

            yield break;
        }

        // The asset inside the bundle is named after the id itself, for example bundle
        // "CharacterIcon_12", asset "12".
        yield return StartCoroutine(ProcessLoadAsset(arg, "CharacterIcon_" + id, id.ToString()));

        if (arg.Result != null) _characterIconCache.Set(id, arg.Result);

        if (onLoad != null) onLoad(id, arg.Result);
    }

    public bool CanLoadSoulStoneIcon(int soulStoneId)
    {
        var assetBundleName = "SoulStoneIcon_" + soulStoneId;

        return _assetBundleNames.Contains(assetBundleName);
    }

    public void LoadSoulStoneIconAsync(int soulStoneId, Action<object, Texture2D> onLoad)
    {
        var arg = new ResourceRequest<Texture2D> { Id = soulStoneId };

        StartCoroutine(ProcessLoadSoulStoneIcon(arg, onLoad));
    }

    public IEnumerator ProcessLoadSoulStoneIcon(ResourceRequest<Texture2D> arg)
    {
        return ProcessLoadSoulStoneIcon(arg, null);
    }

    /// <summary>
    /// Same flow as the character icon loader, but the cache keeps only 8 entries.
    /// </summary>
    private IEnumerator ProcessLoadSoulStoneIcon(ResourceRequest<Texture2D> arg, Action<object, Texture2D> onLoad)
    {
        var id = arg.Id;

        Texture2D tex;
        if (_soulStoneIconCache.TryGetValue(id, out tex))
        {
            arg.Result = tex;

            if (onLoad != null) onLoad(id, tex);

            yield break;
        }

        yield return StartCoroutine(ProcessLoadAsset(arg, "SoulStoneIcon_" + id, id.ToString()));

        if (arg.Result != null) _soulStoneIconCache.Set(id, arg.Result);

        if (onLoad != null) onLoad(id, arg.Result);
    }

    /// <summary>
    /// For id 7 this checks "CharacterSpine_7_ModelBack", and the asset inside is always named
    /// "ModelBack".
    /// </summary>
    public bool CanLoadCharacterBackModel(int characterId)
    {
        var assetBundleName = "CharacterSpine_" + characterId + "_ModelBack";

        return _assetBundleNames.Contains(assetBundleName);
    }

    public void LoadCharacterBackModelAsync(int characterId, Action<SkeletonDataAsset> onLoad)
    {
        var arg = new ResourceRequest<SkeletonDataAsset> { Id = characterId };

        StartCoroutine(ProcessLoadCharacterBackModel(arg, onLoad));
    }

    public IEnumerator ProcessLoadCharacterBackModel(ResourceRequest<SkeletonDataAsset> arg)
    {
        return ProcessLoadCharacterBackModel(arg, null);
    }

    /// <summary>
    /// A SkeletonDataAsset takes the Instantiate branch when loaded, so each cache miss makes a new
    /// copy, and a cached copy is shared by every later caller for that id.
    /// </summary>
    private IEnumerator ProcessLoadCharacterBackModel(ResourceRequest<SkeletonDataAsset> arg, Action<SkeletonDataAsset> onLoad)
    {
        var id = arg.Id;

        SkeletonDataAsset asset;
        if (_characterBackModelCache.TryGetValue(id, out asset))
        {
            arg.Result = asset;

            if (onLoad != null) onLoad(asset);

            yield break;
        }

        yield return StartCoroutine(ProcessLoadAsset(arg, "CharacterSpine_" + id + "_ModelBack", "ModelBack"));

        if (arg.Result != null) _characterBackModelCache.Set(id, arg.Result);

        if (onLoad != null) onLoad(arg.Result);
    }

    public bool CanLoadCharacterFrontModel(int characterId)
    {
        var assetBundleName = "CharacterSpine_" + characterId + "_ModelFront";

        return _assetBundleNames.Contains(assetBundleName);
    }

    public void LoadCharacterFrontModelAsync(int characterId, Action<SkeletonDataAsset> onLoad)
    {
        var arg = new ResourceRequest<SkeletonDataAsset> { Id = characterId };

        StartCoroutine(ProcessLoadCharacterFrontModel(arg, onLoad));
    }

    public IEnumerator ProcessLoadCharacterFrontModel(ResourceRequest<SkeletonDataAsset> arg)
    {
        return ProcessLoadCharacterFrontModel(arg, null);
    }

    /// <summary>
    /// Same as the back model, with "_ModelFront" bundles and an asset named "ModelFront".
    /// </summary>
    private IEnumerator ProcessLoadCharacterFrontModel(ResourceRequest<SkeletonDataAsset> arg, Action<SkeletonDataAsset> onLoad)
    {
        var id = arg.Id;

        SkeletonDataAsset asset;
        if (_characterFrontModelCache.TryGetValue(id, out asset))
        {
            arg.Result = asset;

            if (onLoad != null) onLoad(asset);

            yield break;
        }

        yield return StartCoroutine(ProcessLoadAsset(arg, "CharacterSpine_" + id + "_ModelFront", "ModelFront"));

        if (arg.Result != null) _characterFrontModelCache.Set(id, arg.Result);

        if (onLoad != null) onLoad(arg.Result);
    }

    /// <summary>
    /// The path maps to a bundle name through GetBundleAndAssetName, for example "Spine/Hero" to
    /// "Spine_Hero".
    /// </summary>
    public bool CanLoadSpineModel(string path)
    {
        var bundleAndAssetName = GetBundleAndAssetName(path);
        var assetBundleName = bundleAndAssetName.Key;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// With useCache false the cache is neither read nor written. The cast of Id to string throws
    /// if Id holds any other type.
    /// </summary>
    public IEnumerator ProcessLoadSpineModel(ResourceRequest<SkeletonDataAsset> arg, bool useCache)
    {
        var id = arg.Id.ToString();

        SkeletonDataAsset asset;
        if (useCache && _spineModelCache.TryGetValue(id, out asset))
        {
            arg.Result = asset;
            yield break;
        }

        var bundleAndAssetName = GetBundleAndAssetName((string)arg.Id);
        yield return StartCoroutine(ProcessLoadAsset(arg, bundleAndAssetName.Key, bundleAndAssetName.Value));

        if (useCache && arg.Result != null) _spineModelCache.Set(id, arg.Result);
    }

    public bool CanLoadAudioController(string controllerName)
    {
        var assetBundleName = "AudioController_" + controllerName;
        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// Only persistent requests reuse an earlier load; other requests open the bundle and create a
    /// fresh instance on every call, which is not tracked here.
    /// </summary>
    public IEnumerator ProcessLoadAudioController(string controllerName, bool dontDestroyOnLoad, Action onLoad)
    {
        if (dontDestroyOnLoad)
        {
            if (_reloadableAudioControllers.ContainsKey(controllerName))
            {
                if (onLoad != null) onLoad();
                yield break;
            }
        }

        var arg = new ResourceRequest<GameObject> { Id = controllerName };
        var fullName = "AudioController_" + controllerName;

        // The bundle and the asset share one name, for example "AudioController_Battle" for both.
        yield return StartCoroutine(ProcessLoadAsset(arg, fullName, fullName));

        if (dontDestroyOnLoad)
        {
            var loadedAudioControllerObj = arg.Result;
            _reloadableAudioControllers[controllerName] = loadedAudioControllerObj;

            // The controller survives scene loads, which is why it is remembered for later
            // persistent requests.
            DontDestroyOnLoad(loadedAudioControllerObj);
        }

        if (onLoad != null) onLoad();
    }

    public bool CanLoadStageBackgroundModel(string id)
    {
        var assetBundleName = "StageBackground_" + id;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// The stage background asset is always named "Model", whatever the id.
    /// </summary>
    public IEnumerator ProcessLoadStageBackgroundModel(ResourceRequest<GameObject> arg)
    {
        var id = arg.Id.ToString();

        yield return StartCoroutine(ProcessLoadAsset(arg, "StageBackground_" + id, "Model"));
    }

    public bool CanLoadLobbyBackground(string id)
    {
        var assetBundleName = "LobbyBackground_" + id;

        return _assetBundleNames.Contains(assetBundleName);
    }

    public IEnumerator ProcessLoadLobbyBackground(ResourceRequest<Texture2D> arg)
    {
        var id = arg.Id.ToString();

        // The bundle "LobbyBackground_<id>" holds a texture named just "<id>"; tank portraits and
        // icons below follow the same naming.
        yield return StartCoroutine(ProcessLoadAsset(arg, "LobbyBackground_" + id, id));
    }

    public bool CanLoadTankPortrait(string id)
    {
        var assetBundleName = "TankPortrait_" + id;

        return _assetBundleNames.Contains(assetBundleName);
    }

    public IEnumerator ProcessLoadTankPortrait(ResourceRequest<Texture2D> arg)
    {
        var id = arg.Id.ToString();

        yield return StartCoroutine(ProcessLoadAsset(arg, "TankPortrait_" + id, id));
    }

    public bool CanLoadTankIcon(string id)
    {
        var assetBundleName = "TankIcon_" + id;

        return _assetBundleNames.Contains(assetBundleName);
    }

    public IEnumerator ProcessLoadTankIcon(ResourceRequest<Texture2D> arg)
    {
        var id = arg.Id.ToString();

        yield return StartCoroutine(ProcessLoadAsset(arg, "TankIcon_" + id, id));
    }

    public bool CanLoadTexture2D(string path)
    {
        var bundleAndAssetName = GetBundleAndAssetName(path);
        var assetBundleName = bundleAndAssetName.Key;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// The Id's string form is both the cache key and the path passed to GetBundleAndAssetName.
    /// </summary>
    public IEnumerator ProcessLoadTexture2D(ResourceRequest<Texture2D> arg, bool useCache)
    {
        var id = arg.Id.ToString();

        Texture2D asset;
        if (useCache && _texture2DCache.TryGetValue(id, out asset))
        {
            arg.Result = asset;
            yield break;
        }

        var bundleAndAssetName = GetBundleAndAssetName(id);
        yield return StartCoroutine(ProcessLoadAsset(arg, bundleAndAssetName.Key, bundleAndAssetName.Value));

        if (useCache && arg.Result != null) _texture2DCache.Set(id, arg.Result);
    }

    public bool CanLoadTextAsset(string path)
    {
        var bundleAndAssetName = GetBundleAndAssetName(path);
        var assetBundleName = bundleAndAssetName.Key;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// Text assets are not cached here, so each call reopens the bundle.
    /// </summary>
    public IEnumerator ProcessLoadTextAsset(ResourceRequest<TextAsset> arg, bool useCache)
    {
        var bundleAndAssetName = GetBundleAndAssetName((string)arg.Id);
        yield return StartCoroutine(ProcessLoadAsset(arg, bundleAndAssetName.Key, bundleAndAssetName.Value));
    }

    public bool CanLoadFont(string id)
    {
        var assetBundleName = "Font_" + id;

        return _assetBundleNames.Contains(assetBundleName);
    }

    /// <summary>
    /// The font is stored as a GameObject; the UIFont component is taken from it when loaded.
    /// </summary>
    public IEnumerator ProcessLoadFont(ResourceRequest<UIFont> arg)
    {
        var id = arg.Id.ToString();

        yield return StartCoroutine(ProcessLoadAsset(arg, "Font_" + id, id));
    }

    public bool CanLoadGameResourceBundle()
    {
        return _assetBundleNames.Contains("GameResource");
    }

    /// <summary>
    /// Call this and let it finish before LoadGameResourceAsset; the bundle stays open until
    /// UnloadGameResourceBundle.
    /// </summary>
    public IEnumerator ProcessLoadGameResourceBundle()
    {
        yield return StartCoroutine(ProcessLoadBundle("GameResource"));
    }

    /// <summary>
    /// This runs synchronously and leaves Result unchanged when the bundle is not open or the asset
    /// is missing. No copy is made, so the caller gets the bundle's own object.
    /// </summary>
    public void LoadGameResourceAsset(ResourceRequest<GameObject> arg)
    {
        var assetName = arg.Id.ToString();

        LoadCacheableAsset(arg, "GameResource", assetName);
    }

    public void UnloadGameResourceBundle()
    {
        UnloadBundle("GameResource");
    }

    /// <summary>
    /// For example, two requests for "CharacterIcon_12" in the same frame: the first adds the name
    /// and loads, the second loops here until the first removes it, then loads again.
    /// </summary>
    private IEnumerator ProcessLoadAsset<T>(ResourceRequest<T> arg, string bundleName, string assetName) where T : class
    {
        while (_loadedAssetBundles.Contains(bundleName))
        {
            yield return null;
        }

        // No yield lies between the wait loop and Add, so no other coroutine can claim the name in
        // between.
        if (!_loadedAssetBundles.Add(bundleName))
        {
            _logger.ErrorFormat("Failed to add {0} to LoadedAssetBundles", bundleName);
        }

        yield return StartCoroutine(ProcessLoadAssetInternal(arg, bundleName, assetName));

        // Removing the name lets waiting requests for the same bundle go ahead.
        _loadedAssetBundles.Remove(bundleName);
    }

    /// <summary>
    /// Result is cleared first, so every early exit leaves it null, which the callers test before
    /// caching.
    /// </summary>
    private static IEnumerator ProcessLoadAssetInternal<T>(ResourceRequest<T> arg, string bundleName, string assetName) where T : class
    {
        Debug.Log("Load:" + bundleName);
        arg.Result = null;

        // The using block disposes the request however the coroutine ends, including on the early
        // breaks.
        using (var www = new WWW("file://" + DataPath + bundleName + ".unity3d"))
        {
            // The download is polled once per frame until it completes.
            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error != null)
            {
                _logger.WarnFormat("Failed to open file: {0} error: {1}", bundleName, www.error);
                yield break;
            }

            var bundle = www.assetBundle;

            if (bundle == null)
            {
                _logger.WarnFormat("Failed to load bundle: {0}", bundleName);
                yield break;
            }

            var data = bundle.LoadAsset(assetName);

            if (data == null)
            {
                _logger.WarnFormat("Failed to load asset: {0}", assetName);
                // Unload(true) is called here because nothing was taken from the bundle.
                bundle.Unload(true);
                yield break;
            }

            // Textures come back as the bundle's own asset, fonts as a component of the loaded
            // prefab, and every other type as an Instantiate copy, which for a GameObject is a new
            // scene object.
            if (typeof(T) == typeof(Texture2D))
            {
                arg.Result = data as T;
            }
            else if (typeof(T) == typeof(UIFont))
            {
                arg.Result = ((GameObject)data).GetComponent<UIFont>() as T;
            }
            else
            {
                arg.Result = Instantiate(data) as T;
            }

            // Unload(false) frees the bundle but keeps the objects already loaded from it, so the
            // returned texture or copy stays valid.
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// This waits while a one-shot load of the same name runs and returns with a warning if the
    /// bundle is already open. Otherwise it keeps the opened bundle for LoadCacheableAsset.
    /// </summary>
    private IEnumerator ProcessLoadBundle(string bundleName)
    {
        while (_loadedAssetBundles.Contains(bundleName))
        {
            yield return null;
        }

        AssetBundle bundle;

        if (_loadedAssetBundleCaches.TryGetValue(bundleName, out bundle))
        {
            _logger.WarnFormat("already bundle opened : {0}", bundleName);
            yield break;
        }

        using (var www = new WWW("file://" + DataPath + bundleName + ".unity3d"))
        {
            while (!www.isDone)
            {
                yield return null;
            }

            if (www.error != null)
            {
                _logger.WarnFormat("Failed to open file: {0} error: {1}", bundleName, www.error);
                yield break;
            }

            bundle = www.assetBundle;

            if (bundle == null)
            {
                _logger.WarnFormat("Failed to load bundle: {0}", bundleName);
                yield break;
            }
        }

        // Only a bundle that opened is stored; after a failure LoadCacheableAsset finds no entry
        // and logs a warning.
        _loadedAssetBundleCaches[bundleName] = bundle;
    }

    private void LoadCacheableAsset<T>(ResourceRequest<T> arg, string bundleName, string assetName) where T : class
    {
        AssetBundle bundle;

        if (!_loadedAssetBundleCaches.TryGetValue(bundleName, out bundle))
        {
            _logger.WarnFormat("Failed to load asset: {0}, {1}", bundleName, assetName);
            return;
        }

        var data = bundle.LoadAsset(assetName);

        if (data == null)
        {
            _logger.WarnFormat("Failed to load asset: {0}", assetName);
            return;
        }

        // If the asset is not of type T, the as cast gives null, and Result becomes null without a
        // warning.
        arg.Result = data as T;
    }

    private void UnloadBundle(string bundleName)
    {
        AssetBundle bundle;
        if (!_loadedAssetBundleCaches.TryGetValue(bundleName, out bundle))
        {
            _logger.WarnFormat("Failed to unload bundle: {0}", bundleName);
            return;
        }

        // Unload(false) keeps assets already handed out through LoadCacheableAsset alive after the
        // bundle is closed.
        bundle.Unload(false);
        _loadedAssetBundleCaches.Remove(bundleName);
    }

    /// <summary>
    /// For example, "UI/Icons/Gold" gives bundle "UI_Icons_Gold" and asset "Gold". A path without
    /// '/' gives LastIndexOf -1, so both names equal the whole path. A null path throws.
    /// </summary>
    private KeyValuePair<string, string> GetBundleAndAssetName(string path)
    {
        var assetBundleName = path.Replace('/', '_');
        var assetName = path.Substring(path.LastIndexOf('/') + 1);

        return new KeyValuePair<string, string>(assetBundleName, assetName);
    }
}
