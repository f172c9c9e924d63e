/*
 * Loads game assets by id or name and keeps some of them in caches. When asset bundles are enabled
 * and G.AssetBundleLoader says it can serve a request, the work is handed to it; otherwise the
 * asset comes from Unity's Resources folder. Results reach the caller in one of two ways: through
 * a callback, or through a ResourceRequest whose Result is filled once the returned enumerator has
 * run to the end. The static half loads data tables. It finds the main data through a chain of
 * fallbacks, can add a localization layer on top, decrypts and inflates binary files, and
 * deserializes the result from JSON. The instance caches are built in Awake, so the instance
 * loaders depend on Awake having run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Common.Logging;
using GameCommon;
using Newtonsoft.Json;
using UnityEngine;

public class ResourceManager : MonoBehaviour
{
    #region Field: Icon

    /// <summary>
    /// Prefab transforms keyed only by the id object, not by path, so two paths with the same id
    /// share one entry. LoadGameResource(object, string) fills it and EndGameResourceLoading
    /// empties it.
    /// </summary>
    readonly Dictionary<object, Transform> _gameResourceCache = new Dictionary<object, Transform>();
    /// <summary>
    /// The least-recently-used caches below only ever receive non-null results, so a missing asset
    /// is looked up again on every call. Their capacities are set in Awake.
    /// </summary>
    LeastRecentlyUsedCache<int, Texture2D> _characterIconCache;
    LeastRecentlyUsedCache<int, Texture2D> _soulStoneIconCache;
    LeastRecentlyUsedCache<int, SkeletonDataAsset> _characterFrontModelCache;
    LeastRecentlyUsedCache<int, SkeletonDataAsset> _characterBackModelCache;
    LeastRecentlyUsedCache<string, SkeletonDataAsset> _spineModelCache;
    LeastRecentlyUsedCache<string, Texture2D> _texture2DCache;
    /// <summary>
    /// Maps a controller name to its instance that survives scene loads. Entries are added only
    /// when dontDestroyOnLoad is true, and both loaders use it to tell whether that controller is
    /// already present.
    /// </summary>
    Dictionary<string, AudioController> _reloadableAudioControllers;

    static readonly ILog _logger = LogManager.GetLogger("ResourceManager");

    #endregion Field: Icon

    /// <summary>
    /// Capacities are the most entries each cache holds before the least recently used one is
    /// dropped: 64 character icons, 16 textures and 8 of every other kind.
    /// </summary>
    protected void Awake()
    {
        _characterIconCache = new LeastRecentlyUsedCache<int, Texture2D>(64);
        _soulStoneIconCache = new LeastRecentlyUsedCache<int, Texture2D>(8);
        _characterFrontModelCache = new LeastRecentlyUsedCache<int, SkeletonDataAsset>(8);
        _characterBackModelCache = new LeastRecentlyUsedCache<int, SkeletonDataAsset>(8);
        _spineModelCache = new LeastRecentlyUsedCache<string, SkeletonDataAsset>(8);
        _texture2DCache = new LeastRecentlyUsedCache<string, Texture2D>(16);
        _reloadableAudioControllers = new Dictionary<string, AudioController>();
    }

    #region Character Icon

    /// <summary>
    /// Tries the cache first, then loads "CharacterIcon/" plus the id from Resources, so id 12
    /// becomes "CharacterIcon/12". A null result is returned without being cached.
    /// </summary>
    Texture2D GetCharacterIcon(int id)
    {
        Texture2D tex;
        if (_characterIconCache.TryGetValue(id, out tex))
        {
            return tex;
        }

        tex = Resources.Load<Texture2D>("CharacterIcon/" + id);
        if (tex == null)
        {
            return null;
        }

        _characterIconCache.Set(id, tex);
        return tex;
    }

    #endregion Character Icon

    #region Soul Stone Icon

    /// <summary>
    /// Same cache-then-Resources pattern as the character icon, under "SoulStoneIcon/", with its
    /// own 8-entry cache.
    /// </summary>
    Texture2D GetSoulStoneIcon(int id)
    {
        Texture2D tex;
        if (_soulStoneIconCache.TryGetValue(id, out tex))
        {
            return tex;
        }

        tex = Resources.Load<Texture2D>("SoulStoneIcon/" + id);
        if (tex == null)
        {
            return null;
        }

        _soulStoneIconCache.Set(id, tex);
        return tex;
    }

    #endregion Soul Stone Icon

    #region Character Model

    /// <summary>
    /// Id 7 resolves to "CharacterSpine/7/ModelBack". A hit is served from the back-model cache,
    /// and a null load is not stored.
    /// </summary>
    SkeletonDataAsset GetCharacterBackModel(int id)
    {
        SkeletonDataAsset model;
        if (_characterBackModelCache.TryGetValue(id, out model))
        {
            return model;
        }

        model = Resources.Load<SkeletonDataAsset>(string.Format("CharacterSpine/{0}/ModelBack", id));
        if (model == null)
        {
            return null;
        }

        _characterBackModelCache.Set(id, model);
        return model;
    }

    /// <summary>
    /// Mirror of the back-model getter using "ModelFront" and a separate cache, so the front and
    /// back of one character take two entries.
    /// </summary>
    SkeletonDataAsset GetCharacterFrontModel(int id)
    {
        SkeletonDataAsset model;
        if (_characterFrontModelCache.TryGetValue(id, out model))
        {
            return model;
        }

        model = Resources.Load<SkeletonDataAsset>(string.Format("CharacterSpine/{0}/ModelFront", id));
        if (model == null)
        {
            return null;
        }

        _characterFrontModelCache.Set(id, model);
        return model;
    }

    #endregion Character Model
    #region Character Icon

    /// <summary>
    /// Without the bundle path this is not actually asynchronous: the icon is fetched and onLoad
    /// runs before the method returns. The callback receives the id boxed as its first argument,
    /// and the texture may be null.
    /// </summary>
    public void LoadCharacterIconAsync(int characterId, Action<object, Texture2D> onLoad)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterIcon(characterId))
        {
            G.AssetBundleLoader.LoadCharacterIconAsync(characterId, onLoad);
            return;
        }

        Texture2D res = GetCharacterIcon(characterId);
        if (onLoad != null)
        {
            onLoad.Invoke(characterId, res);
        }
    }

    /// <summary>
    /// This method is not an iterator, so the choice between the bundle loader and Resources
    /// happens when it is called, not when the enumerator is first advanced. The caller must run
    /// the returned enumerator and only then read arg.Result.
    /// </summary>
    public IEnumerator ProcessLoadCharacterIcon(ResourceRequest<Texture2D> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterIcon((int)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadCharacterIcon(arg);
        }

        return ProcessLoadCharacterIconInternal(arg);
    }

    /// <summary>
    /// The yield break turns this into an iterator, so arg.Result is set on the first MoveNext, not
    /// at the call. arg.Id must be a boxed int or the cast throws.
    /// </summary>
    IEnumerator ProcessLoadCharacterIconInternal(ResourceRequest<Texture2D> arg)
    {
        Texture2D tex = GetCharacterIcon((int)arg.Id);
        arg.Result = tex;
        yield break;
    }

    #endregion Character Icon
    #region Soul Stone Icon

    /// <summary>
    /// Same structure as the character icon loader, using the soul stone checks and cache. onLoad
    /// receives the soul stone id and a possibly null texture.
    /// </summary>
    public void LoadSoulStoneIconAsync(int soulStoneId, Action<object, Texture2D> onLoad)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadSoulStoneIcon(soulStoneId))
        {
            G.AssetBundleLoader.LoadSoulStoneIconAsync(soulStoneId, onLoad);
            return;
        }

        Texture2D res = GetSoulStoneIcon(soulStoneId);
        if (onLoad != null)
        {
            onLoad.Invoke(soulStoneId, res);
        }
    }

    /// <summary>
    /// As with the character icon, the route is chosen at call time, and arg.Id must hold an int.
    /// </summary>
    public IEnumerator ProcessLoadSoulStoneIcon(ResourceRequest<Texture2D> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadSoulStoneIcon((int)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadSoulStoneIcon(arg);
        }

        return ProcessLoadSoulStoneIconInternal(arg);
    }

    IEnumerator ProcessLoadSoulStoneIconInternal(ResourceRequest<Texture2D> arg)
    {
        Texture2D tex = GetSoulStoneIcon((int)arg.Id);
        arg.Result = tex;
        yield break;
    }

    #endregion Soul Stone Icon

    #region Character Model

    #region Back Model

    /// <summary>
    /// Falls back to a synchronous cached load and calls onLoad immediately with the model, which
    /// is null if none exists.
    /// </summary>
    public void LoadCharacterBackModelAsync(int characterId, Action<SkeletonDataAsset> onLoad)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterBackModel(characterId))
        {
            G.AssetBundleLoader.LoadCharacterBackModelAsync(characterId, onLoad);
            return;
        }

        SkeletonDataAsset model = GetCharacterBackModel(characterId);
        if (onLoad != null)
        {
            onLoad.Invoke(model);
        }
    }

    /// <summary>
    /// The route is chosen when called. The enumerator must be run before arg.Result is read.
    /// </summary>
    public IEnumerator ProcessLoadCharacterBackModel(ResourceRequest<SkeletonDataAsset> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterBackModel((int)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadCharacterBackModel(arg);
        }

        return ProcessLoadCharacterBackModelInternal(arg);
    }

    /// <summary>
    /// Result is set on the first step of the enumeration.
    /// </summary>
    IEnumerator ProcessLoadCharacterBackModelInternal(ResourceRequest<SkeletonDataAsset> arg)
    {
        var model = GetCharacterBackModel((int)arg.Id);
        arg.Result = model;
        yield break;
    }

    #endregion Back Model

    #region Front Model

    /// <summary>
    /// Front counterpart of the back-model loader, with the same synchronous fallback and immediate
    /// callback.
    /// </summary>
    public void LoadCharacterFrontModelAsync(int characterId, Action<SkeletonDataAsset> onLoad)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterFrontModel(characterId))
        {
            G.AssetBundleLoader.LoadCharacterFrontModelAsync(characterId, onLoad);
            return;
        }

        SkeletonDataAsset model = GetCharacterFrontModel(characterId);
        if (onLoad != null)
        {
            onLoad.Invoke(model);
        }
    }

    /// <summary>
    /// The route is chosen at call time, and arg.Id must be an int.
    /// </summary>
    public IEnumerator ProcessLoadCharacterFrontModel(ResourceRequest<SkeletonDataAsset> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadCharacterFrontModel((int)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadCharacterFrontModel(arg);
        }


        return ProcessLoadCharacterFrontModelInternal(arg);
    }

    IEnumerator ProcessLoadCharacterFrontModelInternal(ResourceRequest<SkeletonDataAsset> arg)
    {
        var model = GetCharacterFrontModel((int)arg.Id);
        arg.Result = model;
        yield break;
    }

    #endregion Front Model

    #endregion Character Model
    #region CutScene

    /// <summary>
    /// Always synchronous with no bundle path. Every call creates a new instance, so the caller
    /// owns the object it receives.
    /// </summary>
    public void LoadCutScenePrefabAsync(string cutSceneName, Action<GameObject> onLoad)
    {
        GameObject cutScenePrefab = GetCutScenePrefab(cutSceneName);
        if (onLoad != null)
        {
            onLoad.Invoke(cutScenePrefab);
        }
    }

    /// <summary>
    /// There is no bundle route for cut scenes; this only wraps the Resources loader.
    /// </summary>
    public IEnumerator ProcessLoadCutScenePrefab(ResourceRequest<GameObject> arg)
    {
        return ProcessLoadCutScenePrefabInternal(arg);
    }

    System.Collections.IEnumerator ProcessLoadCutScenePrefabInternal(ResourceRequest<GameObject> arg)
    {
        var obj = GetCutScenePrefab((string)arg.Id);
        arg.Result = obj;
        yield break;
    }

    /// <summary>
    /// The name appears twice in the path, so "Intro" loads "Intro/CutScene_Intro". It returns a
    /// fresh clone, not the prefab, or null if the prefab is absent.
    /// </summary>
    static GameObject GetCutScenePrefab(string cutSceneName)
    {
        var cutSceneRes = Resources.Load(string.Format("{0}/CutScene_{0}", cutSceneName)) as GameObject;

        return cutSceneRes != null ? Instantiate(cutSceneRes) : null;
    }

    #endregion CutScene
    #region State Background Model

    /// <summary>
    /// arg.Id is cast to string for the bundle check, so it must hold a string.
    /// </summary>
    public IEnumerator ProcessLoadStageBackgroundModel(ResourceRequest<GameObject> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadStageBackgroundModel((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadStageBackgroundModel(arg);
        }

        return ProcessLoadStageBackgroundModelInternal(arg);
    }

    /// <summary>
    /// For id "Forest" this loads "StageBackground/Forest/Model". Yielding the request makes the
    /// coroutine wait for the load to finish, and Result ends up null if the asset is not a
    /// GameObject.
    /// </summary>
    IEnumerator ProcessLoadStageBackgroundModelInternal(ResourceRequest<GameObject> arg)
    {
        var request = Resources.LoadAsync(string.Format("StageBackground/{0}/Model", arg.Id));
        yield return request;

        arg.Result = request.asset as GameObject;
    }

    #endregion State Background Model
    #region Spine Model

    /// <summary>
    /// useCache is passed to whichever loader is chosen.
    /// </summary>
    public IEnumerator ProcessLoadSpineModel(ResourceRequest<SkeletonDataAsset> arg, bool useCache = false)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadSpineModel((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadSpineModel(arg, useCache);
        }

        return ProcessLoadSpineModelInternal(arg, useCache);
    }

    /// <summary>
    /// The id string is used as the full Resources path. The cache is read and written only when
    /// useCache is true.
    /// </summary>
    IEnumerator ProcessLoadSpineModelInternal(ResourceRequest<SkeletonDataAsset> arg, bool useCache = false)
    {
        string id = arg.Id.ToString();
        if (useCache)
        {
            SkeletonDataAsset asset;
            if (_spineModelCache.TryGetValue(id, out asset))
            {
                arg.Result = asset;
                yield break;
            }
        }

        // The generic overload asks Resources for a SkeletonDataAsset specifically.
        var request = Resources.LoadAsync<SkeletonDataAsset>(id);
        yield return request;

        arg.Result = request.asset as SkeletonDataAsset;

        // Only non-null results are cached, so a missing model is looked up again next time.
        if (useCache && arg.Result != null)
        {
            _spineModelCache.Set(id, arg.Result);
        }
    }

    /// <summary>
    /// The load runs through G.ResourceManager and the coroutine waits for it to finish. The spine
    /// then gets the result, even if null, and Initialize runs after the asset is assigned.
    /// </summary>
    public IEnumerator ProcessLoadSpineModelAndSet(UISpine spine, string id, bool useCache = false)
    {
        var arg = new ResourceRequest<SkeletonDataAsset>{ Id = id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModel(arg, useCache));

        spine.skeletonDataAsset = arg.Result;
        spine.Initialize();
    }

    #endregion Spine Model
    #region AudioController

    /// <summary>
    /// Returns early if this name is already held as a persistent controller. Otherwise it loads
    /// "Audio/AudioController_" plus the name and logs a warning if the asset is missing.
    /// </summary>
    public void LoadAudioController(string controllerName, bool dontDestroyOnLoad)
    {
        if (_reloadableAudioControllers.ContainsKey(controllerName))
        {
            return;
        }

        var ctrl = Resources.Load<AudioController>("Audio/AudioController_" + controllerName);
        if (ctrl == null)
        {
            _logger.WarnFormat("[ResourceManager] Failed to load audiocontroller - {0}", controllerName);
            return;
        }

        // A new instance is created on every call that gets past the early return. Only when
        // dontDestroyOnLoad is true is it recorded and kept alive across scene loads, so later
        // calls return early only in that case.
        var loadedAudioCtrl = Instantiate(ctrl);
        if (dontDestroyOnLoad)
        {
            _reloadableAudioControllers[controllerName] = loadedAudioCtrl;
            DontDestroyOnLoad(loadedAudioCtrl);
        }
    }

    /// <summary>
    /// The coroutine runs on this component. onLoad fires when loading completes, either in the
    /// Resources path or the early-return path below.
    /// </summary>
    public void LoadAudioControllerAsync(string controllerName, bool dontDestroyOnLoad, Action onLoad)
    {
        StartCoroutine(ProcessLoadAudioController(controllerName, dontDestroyOnLoad, onLoad));
    }

    /// <summary>
    /// A public entry without a callback. The private three-argument overload is picked because
    /// three arguments are passed.
    /// </summary>
    public IEnumerator ProcessLoadAudioController(string controllerName, bool dontDestroyOnLoad = false)
    {
        return ProcessLoadAudioController(controllerName, dontDestroyOnLoad, null);
    }

    /// <summary>
    /// Route selection happens at call time. The bundle loader receives the same persistence flag
    /// and callback.
    /// </summary>
    IEnumerator ProcessLoadAudioController(string controllerName, bool dontDestroyOnLoad, Action onLoad)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadAudioController(controllerName))
        {
            return G.AssetBundleLoader.ProcessLoadAudioController(controllerName, dontDestroyOnLoad, onLoad);
        }

        return ProcessLoadAudioControllerInternal(controllerName, dontDestroyOnLoad, onLoad);
    }

    IEnumerator ProcessLoadAudioControllerInternal(string controllerName, bool dontDestroyOnLoad, Action onLoad)
    {
        // The short cut applies only when persistence is requested. A non-persistent request
        // always loads and instantiates a new copy.
        if (dontDestroyOnLoad && _reloadableAudioControllers.ContainsKey(controllerName))
        {
            if (onLoad != null)
            {
                onLoad.Invoke();
            }
            yield break;
        }

        var request = Resources.LoadAsync<AudioController>("Audio/AudioController_" + controllerName);
        yield return request;

        var ac = request.asset as AudioController;
        // On a failed load the warning is logged and onLoad is not invoked.
        if (ac == null)
        {
            _logger.WarnFormat("[ResourceManager] Failed to load audiocontroller - {0}", controllerName);
            yield break;
        }

        // The instance is tracked and persisted only for dontDestroyOnLoad, matching the
        // synchronous loader, so both loaders share one registry.
        var loadedAudioControllerObj = Instantiate(ac);
        if (dontDestroyOnLoad)
        {
            _reloadableAudioControllers[controllerName] = loadedAudioControllerObj;
            DontDestroyOnLoad(loadedAudioControllerObj);
        }

        if (onLoad != null)
        {
            onLoad.Invoke();
        }
    }

    #endregion AudioController
    #region Lobby Background

    /// <summary>
    /// arg.Id must be a string. The Resources fallback reads from the "LobbyBackground" folder.
    /// </summary>
    public IEnumerator ProcessLoadLobbyBackground(ResourceRequest<Texture2D> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadLobbyBackground((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadLobbyBackground(arg);
        }

        return ProcessLoadImageInternal("LobbyBackground", arg);
    }

    #endregion Lobby Background
    #region Tank Image

    /// <summary>
    /// The fallback loads "TankPortrait/" plus the id.
    /// </summary>
    public IEnumerator ProcessLoadTankPortrait(ResourceRequest<Texture2D> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadTankPortrait((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadTankPortrait(arg);
        }

        return ProcessLoadImageInternal("TankPortrait", arg);
    }

    /// <summary>
    /// The fallback loads "TankIcon/" plus the id, so "A01" becomes "TankIcon/A01".
    /// </summary>
    public IEnumerator ProcessLoadTankIcon(ResourceRequest<Texture2D> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadTankIcon((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadTankIcon(arg);
        }

        return ProcessLoadImageInternal("TankIcon", arg);
    }

    /// <summary>
    /// Shared uncached Resources loader for folder-based images. Result is null when the asset is
    /// missing or is not a Texture2D.
    /// </summary>
    IEnumerator ProcessLoadImageInternal(string directory, ResourceRequest<Texture2D> arg)
    {
        ResourceRequest request = Resources.LoadAsync(directory + "/" + arg.Id);
        yield return request;

        arg.Result = request.asset as Texture2D;
    }

    #endregion Tank Image

    #region Texture2D

    /// <summary>
    /// arg.Id must be a string for the bundle check, and useCache is passed through.
    /// </summary>
    public IEnumerator ProcessLoadTexture2D(ResourceRequest<Texture2D> arg, bool useCache = false)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadTexture2D((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadTexture2D(arg, useCache);
        }

        return ProcessLoadTexture2DInternal(arg, useCache);
    }

    /// <summary>
    /// Works like the spine model loader but with the 16-entry texture cache. The id string is the
    /// whole Resources path.
    /// </summary>
    IEnumerator ProcessLoadTexture2DInternal(ResourceRequest<Texture2D> arg, bool useCache = false)
    {
        string id = arg.Id.ToString();
        if (useCache)
        {
            Texture2D tex;
            if (_texture2DCache.TryGetValue(id, out tex))
            {
                arg.Result = tex;
                yield break;
            }
        }

        var request = Resources.LoadAsync(arg.Id.ToString());
        yield return request;

        arg.Result = request.asset as Texture2D;

        // Nulls are never cached, and nothing is cached unless useCache is true.
        if (useCache && arg.Result != null)
        {
            _texture2DCache.Set(id, arg.Result);
        }
    }

    /// <summary>
    /// Runs the load through G.ResourceManager and waits for it, then assigns the texture even if
    /// it is null. MakePixelPerfect runs only after the texture is set.
    /// </summary>
    public IEnumerator ProcessLoadTexture2DAndSet(UITexture uiTexture, string id, bool useCache = false, bool makePixelPerfect = false)
    {
        var arg = new ResourceRequest<Texture2D>{ Id = id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(arg, useCache));

        uiTexture.mainTexture = arg.Result;
        if (makePixelPerfect) uiTexture.MakePixelPerfect();
    }

    #endregion Texture2D

    #region Text Asset

    /// <summary>
    /// arg.Id must be a string. useCache is passed to both routes.
    /// </summary>
    public IEnumerator ProcessLoadTextAsset(ResourceRequest<TextAsset> arg, bool useCache = false)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadTextAsset((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadTextAsset(arg, useCache);
        }

        return ProcessLoadTextAssetInternal(arg, useCache);
    }

    /// <summary>
    /// Loads using the id as the full Resources path. Result is null when the asset is missing or
    /// is not a TextAsset.
    /// </summary>
    public IEnumerator ProcessLoadTextAssetInternal(ResourceRequest<TextAsset> arg, bool useCache = false)
    {
        var request = Resources.LoadAsync(arg.Id.ToString());
        yield return request;

        arg.Result = request.asset as TextAsset;
    }

    #endregion

    #region Font

    /// <summary>
    /// The route is chosen at call time, and the id must be a string.
    /// </summary>
    public IEnumerator ProcessLoadFont(ResourceRequest<UIFont> arg)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadFont((string)arg.Id))
        {
            return G.AssetBundleLoader.ProcessLoadFont(arg);
        }

        return ProcessLoadFontInternal(arg);
    }

    public IEnumerator ProcessLoadFontInternal(ResourceRequest<UIFont> arg)
    {
        string id = arg.Id.ToString();

        // Loads "Font/" plus the id, typed as UIFont.
        var request = Resources.LoadAsync("Font/" + id, typeof(UIFont));
        yield return request;

        arg.Result = request.asset as UIFont;
    }

    #endregion Font

    /// <summary>
    /// Loads the game-resource bundle only when bundles are enabled and available. Otherwise the
    /// coroutine ends at once, and the later loads use Resources.
    /// </summary>
    public IEnumerator ProcessBeginGameResourceLoading()
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadGameResourceBundle())
        {
            yield return StartCoroutine(G.AssetBundleLoader.ProcessLoadGameResourceBundle());
        }
    }

    /// <summary>
    /// Empties the prefab cache that LoadGameResource fills, and unloads the bundle that
    /// ProcessBeginGameResourceLoading loaded, under the same condition.
    /// </summary>
    public void EndGameResourceLoading()
    {
        _gameResourceCache.Clear();
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadGameResourceBundle())
        {
            G.AssetBundleLoader.UnloadGameResourceBundle();
        }
    }

    /// <summary>
    /// The path is used only in the Resources fallback. The bundle loader receives just the
    /// request.
    /// </summary>
    public void LoadGameResource(ResourceRequest<GameObject> arg, string path)
    {
        if (BuildSetting.UseAssetBundle && G.AssetBundleLoader.CanLoadGameResourceBundle())
        {
            G.AssetBundleLoader.LoadGameResourceAsset(arg);
            return;
        }

        LoadGameResourceInternal(arg, path);
    }


    /// <summary>
    /// A synchronous lookup that returns a cached transform or loads and caches the prefab's
    /// transform. It reads req.Result right after the call, so it sees a result only if the chosen
    /// loader set it before returning.
    /// </summary>
    public Transform LoadGameResource(object id, string path)
    {
        Transform cachedTransform;
        if (_gameResourceCache.TryGetValue(id, out cachedTransform))
        {
            return cachedTransform;
        }

        ResourceRequest<GameObject> req = new ResourceRequest<GameObject>
        {
            Id = id
        };
        LoadGameResource(req, path);

        GameObject prefab = req.Result;
        if (prefab == null)
        {
            // Logs the path and id of the prefab that failed to load.
            _logger.ErrorFormat("게임 리소스 프리팹 ({0}/{1}) 로딩에 실패했습니다.", path, id);
            return null;
        }

        // Only successful loads are cached, keyed by id alone.
        _gameResourceCache[id] = prefab.transform;
        return prefab.transform;
    }

    static void LoadGameResourceInternal(ResourceRequest<GameObject> arg, string path)
    {
        // For path "Effect" and id "Hit" this loads "GameResource/Effect/Hit" synchronously.
        var o = Resources.Load(string.Format("GameResource/{0}/{1}", path, arg.Id));
        arg.Result = o as GameObject;
    }

    #region Load Game Data

    /// <summary>
    /// 각 데이터 별로 로딩해야되는 데이터 파일 소스 경로를 일괄 처리함.
    /// </summary>
    public static bool LoadGameData(string postfix = null)
    {
        // DataLoader calls OnLoad for each table name. Each one is loaded with localization, the
        // "Data_" bundle prefix, no resource prefix and the given postfix, and failures go to
        // OnError.
        var loader = new GameCommon.Data.DataLoader
        {
            OnLoad = dataName => LoadGameDataFile(dataName, true, "Data_", string.Empty, postfix),
            OnError = (dataName, e) => _logger.ErrorFormat("DataLoader({0}) get exception", e, dataName)
        };

        return loader.Load(true);
    }

    /// <summary>
    /// Returns a pair of main data and localization data, or null if no main data is found. Each
    /// item is a string of JSON text or a decrypting, inflating Stream.
    /// </summary>
    public static Tuple<object, object> LoadGameDataFile(string dataName, bool withConv = true, string bundlePrefix = "Data_", string resourcePrefix = "", string devPostfix = null)
    {
        // A development override. With dataName "Item" and devPostfix "_dev" it loads
        // "Item_dev.json" and returns it at once, without any localization layer.
        if (!string.IsNullOrEmpty(devPostfix))
        {
            string path = resourcePrefix + dataName + devPostfix + ".json";
            var jsonRes = Resources.Load(path, typeof(TextAsset)) as TextAsset;
            if (jsonRes != null)
            {
                return Tuple.Create<object, object>(jsonRes.text, null);
            }
        }

        // NOTE: 일단 메인 데이터를 로딩
        object mainData = null;
        // With up-to-date bundles, dataName "Item" is read from "Data_Item.zb" under
        // AssetBundleLoader.DataPath. The table name doubles as the decryption password.
        if (BuildSetting.UseAssetBundle && AssetBundleLoader.IsAssetBundleUpToDated)
        {
            string assetBundlePath = Path.Combine(AssetBundleLoader.DataPath, bundlePrefix + dataName + ".zb");
            if (File.Exists(assetBundlePath))
            {
                // The opened file becomes the base of the returned stream.
                var input = File.Open(assetBundlePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                mainData = CreateCryptoAesReadInflatedStream(dataName, input);
            }
        }
        // If the bundle file is absent, falls back to the encrypted ".dtbl" asset in Resources,
        // read through an in-memory stream.
        if (mainData == null)
        {
            var res = Resources.Load(resourcePrefix + dataName + ".dtbl", typeof(TextAsset)) as TextAsset;
            if (res != null)
            {
                mainData = CreateCryptoAesReadInflatedStream(dataName, new MemoryStream(res.bytes));
            }
        }
        // Last fallback for main data: plain JSON text from Resources.
        if (mainData == null)
        {
            var jsonRes = Resources.Load(resourcePrefix + dataName + ".json", typeof (TextAsset)) as TextAsset;
            if (jsonRes != null)
            {
                mainData = jsonRes.text;
            }
        }

        // Returning null here lets LoadGameDataJsonInternal report the table as not found.
        if (mainData == null)
        {
            return null;
        }

        // NOTE: 추가 데이터를 로딩하지 않는 경우 mainData만 리턴한다.
        if (!withConv)
        {
            // Without localization the second item is null.
            return Tuple.Create<object, object>(mainData, null);
        }

        // NOTE: 일단 추가 데이터를 로딩함.
        object additionalData = null;

        // NOTE: Downloaded User Data
        if (LocalizationManager.DownloadedAvailable)
        {
            // First choice is a downloaded file such as "Item@" followed by the language key and
            // ".json.txt" in the download folder, read as plain text.
            string localizationUserDataPath = Path.Combine(LocalizationManager.DownloadedLocalizationPath,
                string.Format("{0}@{1}.json.txt", dataName, LocalizationManager.GetLangKey()));
            if (File.Exists(localizationUserDataPath))
            {
                additionalData = File.ReadAllText(localizationUserDataPath);
            }
        }

        // NOTE: AssetBundle
        if (additionalData == null && BuildSetting.UseAssetBundle && AssetBundleLoader.IsAssetBundleUpToDated)
        {
            // Then a bundle file named with the same "name@lang" pattern. That combined name is
            // also the password.
            var locaVName = string.Format("{0}@{1}", dataName, LocalizationManager.GetLangKey());
            var assetBundlePath2 = Path.Combine(AssetBundleLoader.DataPath, bundlePrefix + locaVName + ".zb");
            if (File.Exists(assetBundlePath2))
            {
                additionalData = CreateCryptoAesReadInflatedStream(locaVName,
                    File.Open(assetBundlePath2, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
        }
        // NOTE: Project Resource
        if (additionalData == null)
        {
            // Then an encrypted ".dtbl" asset under "Localization/" in Resources.
            var locaName = string.Format("{0}@{1}", dataName, LocalizationManager.GetLangKey());
            var prjResPath = resourcePrefix + "Localization/" + locaName + ".dtbl";
            var locaRes = Resources.Load(prjResPath, typeof(TextAsset)) as TextAsset;
            if (locaRes != null)
            {
                additionalData = CreateCryptoAesReadInflatedStream(locaName, new MemoryStream(locaRes.bytes));
            }
        }
        // Finally a plain JSON asset under "Localization/"; if none of the four sources exist, the
        // second item stays null.
        if (additionalData == null)
        {
            var locaName = string.Format("Localization/{0}@{1}.json", dataName, LocalizationManager.GetLangKey());
            var prjResPath2 = resourcePrefix + locaName;
            var locaRes2 = Resources.Load(prjResPath2, typeof(TextAsset)) as TextAsset;
            if (locaRes2 != null)
            {
                additionalData = locaRes2.text;
            }
        }

        // A null localization item tells the caller to skip the overlay step.
        return Tuple.Create<object, object>(mainData, additionalData);
    }

    /// <summary>
    /// Json 파일에서 TableEngine.Binary Serialized된 데이터를 읽을 때 사용
    /// 
    /// NOTE: 자동으로 Localization 데이터도 로딩함. (dataName@langKey.json 파일이 있어야 함.)
    /// </summary>
    public static T LoadGameDataJson<T>(string dataName, string devPostfix = null)
    {
        // Loads a data table together with its localization overlay and logs an error if the table
        // is missing.
        return LoadGameDataJsonInternal<T>(dataName, true, "Data_", string.Empty, devPostfix, true);
    }

    /// <summary>
    /// TableEngine.Binary Serialized된 데이터를 읽을 때 사용.
    /// 
    /// 기본적으로 StageData 로딩을 위해 사용.
    /// </summary>
    public static T LoadGameDataStage<T>(string dataName, string devPostfix = null)
    {
        // Stage tables skip localization and use the "Stage_" bundle prefix and "Stage/" resource
        // folder. With stage "S01" that means "Stage_S01.zb" or "Stage/S01.dtbl".
        return LoadGameDataJsonInternal<T>(dataName, false, "Stage_", "Stage/", devPostfix, true);
    }

    /// <summary>
    /// DataName이 아니라 Path로부터 Json 파일을 읽어들일 때 사용.
    /// </summary>
    public static T LoadJsonData<T>(string path)
    {
        // Splits a path into a folder and a file name. "UI/Menu/Config" gives folder "UI/Menu",
        // name "Config", bundle prefix "UI_Menu_" and resource prefix "UI/Menu/". No localization
        // or dev postfix is used, and a missing file is not logged.
        string directoryPath = Path.GetDirectoryName(path);
        string dataName = Path.GetFileName(path);
        // Both separator kinds are replaced so the bundle prefix is the same whichever separator
        // GetDirectoryName returns.
        string bundlePrefix = directoryPath.Replace("/", "_").Replace("\\", "_") + "_";

        return LoadGameDataJsonInternal<T>(dataName, false, bundlePrefix, directoryPath + "/", null, false);
    }

    private static T LoadGameDataJsonInternal<T>(string dataName, bool loadAdditional, string bundlePrefix, string resourcePrefix, string devPostfix, bool errorIfNotFound)
    {
        Tuple<object, object> data = LoadGameDataFile(dataName, loadAdditional, bundlePrefix, resourcePrefix, devPostfix);
        // Treats a missing table as default(T), null for reference types, logging only when
        // errorIfNotFound is set.
        if (data == null || data.Item1 == null)
        {
            if (errorIfNotFound)
            {
                G.Logger.ErrorFormat("LoadGameDataJsonInternal failed to load data. Type: {0}, DataName: {1}", typeof (T).Name, dataName);
            }

            return default(T);
        }

        T res;
        try
        {
            // Deserializes the main item, whether it is text or a stream. Any exception is logged
            // and turned into default(T).
            res = GameCommon.Data.JsonHelper.DeserializeObjectFromData<T>(data.Item1, JsonUnityHelper.DeserializerSettings);
        }
        catch (Exception e)
        {
            G.Logger.ErrorFormat("Json 포맷을 읽는 도중 오류가 발생했습니다. Type: {0}, Message: {1}", e, typeof (T).Name, e.Message);
            return default(T);
        }

        // The localization data is written over the fields of the object just built. This call
        // sits outside the try, so its exceptions reach the caller.
        if (data.Item2 != null)
        {
            GameCommon.Data.JsonHelper.PopulateObjectFromData(data.Item2, res, JsonUnityHelper.DeserializerSettings);
        }

        return res;
    }

    #region Crypto & Compression

    public static Stream CreateCryptoAesReadStream(string password, Stream stream)
    {
        var salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        // The key and IV both come from one PBKDF2 derivation of the password with a fixed salt.
        // Files must have been encrypted with the same name-based password.
        var rpf = new Rfc2898DeriveBytes(password, salt);
        var cryptoAlgorithm = new RijndaelManaged();
        cryptoAlgorithm.KeySize = 256;
        cryptoAlgorithm.BlockSize = 128;
        // The key takes the first 32 bytes (256/8) and the IV the next 16 (128/8), because
        // successive GetBytes calls continue the same derived sequence.
        cryptoAlgorithm.Key = rpf.GetBytes(cryptoAlgorithm.KeySize / 8);
        cryptoAlgorithm.IV = rpf.GetBytes(cryptoAlgorithm.BlockSize / 8);
        cryptoAlgorithm.Mode = CipherMode.CBC;

        // Decrypts lazily as the returned stream is read. A wrong password or a corrupt file shows
        // up as an error during reading, not here.
        return new CryptoStream(stream, cryptoAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
    }

    /// <summary>
    /// Reads in the order file, AES-CBC decryption, then inflation, so the data must have been
    /// compressed first and then encrypted.
    /// </summary>
    public static Stream CreateCryptoAesReadInflatedStream(string password, Stream stream)
    {
        var cryptoStream = CreateCryptoAesReadStream(password, stream);
        // The inflater wraps the decrypting stream, so closing or reading happens through this
        // outer stream.
        var inflaterStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(cryptoStream);

        return inflaterStream;
    }

    #endregion Crypto & Compression

    #endregion
}
