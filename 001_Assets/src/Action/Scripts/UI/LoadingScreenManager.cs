/*
 * Shows and hides a per-load loading screen and rotates weighted random tips or cartoon frames on
 * it while it is visible. Init builds the full tip tables once from the LoadingTip game data file.
 * Each ProcessShowLoadingScreen call then filters those tables into weighted index lists for its
 * argument, instantiates a fresh screen under the scene's UI Root, and overrides the root's
 * height. Update calls RefreshScreen every frame, and a timer throttles it.
 * ProcessHideLoadingScreen destroys the instance and restores the saved height. OnSceneChange must
 * have found the UI Root before a show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;
using Random = UnityEngine.Random;

public class LoadingScreenManager : MonoBehaviour
{
    private static readonly ILog _logger = LogManager.GetLogger("LoadingScreenManager");
    /// <summary>
    /// Set only by Init. Every public show, update and hide entry point returns immediately until
    /// it is true.
    /// </summary>
    private bool IsInitialized { get; set; }

    /// <summary>
    /// DescriptorIndex values in the simple lists are positions in these lists, so each simple list
    /// is valid only against the list it was built from. _imageList holds Image entries first,
    /// followed by Character entries.
    /// </summary>
    private List<LoadingTipDescriptor> _imageList;
    private List<LoadingTipDescriptor> _messageList;
    private List<SimpleLoadingTipInfo> _simpleImageList;
    private List<SimpleLoadingTipInfo> _simpleMessageList;

    /// <summary>
    /// Increases on every patch-screen refresh and is not reset when a screen is hidden, so cartoon
    /// frames keep advancing across screens.
    /// </summary>
    private int _cartoonImageIndex;
    
    private LoadingScreenType _loadingScreenType;
    private LoadingScreen _loadingScreen;

    private bool _isInitBusy;

    /// <summary>
    /// Patch screens use the configured interval. Every other type uses float.MaxValue, so a tip is
    /// picked once per show.
    /// </summary>
    private float _refreshSeconds;
    private ActiveTimer _refreshScreenTimer;

    private UIRoot _uiRoot;
    private int _manualHeightToRestore;

    private class SimpleLoadingTipInfo
    {
        public float Probability;
        public int DescriptorIndex;
    }

    /// <summary>
    /// Must run before a show, because LoadLoadingScreen parents the screen to _uiRoot and the show
    /// reads and writes its manualHeight. A missing "UI Root" object leaves it null.
    /// </summary>
    public void OnSceneChange()
    {
        var uiRootObj = GameObject.Find("UI Root");
        _uiRoot = uiRootObj != null ? uiRootObj.GetComponent<UIRoot>() : null;
    }

    public void Update()
    {
        if (!IsInitialized) return;
        if (_loadingScreen == null) return;
        if (_loadingScreen.gameObject.activeSelf == false) return;

        RefreshScreen();
    }

    /// <summary>
    /// The busy flag and IsInitialized make repeated calls no-ops. RefreshData rebuilds the tables
    /// without these checks.
    /// </summary>
    public void Init()
    {
        if (_isInitBusy || IsInitialized)
        {
            return;
        }

        _isInitBusy = true;
        BuildLoadingTipTables();
        _isInitBusy = false;

        IsInitialized = true;
    }

    public void RefreshData()
    {
        BuildLoadingTipTables();
    }

    /// <summary>
    /// Item1 holds the tip data and Item2 an optional translation table. A missing file yields
    /// empty lists, and those make every pick return nothing.
    /// </summary>
    private void BuildLoadingTipTables()
    {
        var pair = ResourceManager.LoadGameDataFile("LoadingTip");
        if (pair != null)
        {
            var table = JsonHelper.DeserializeObjectFromData<LoadingTipDescriptor[]>(pair.Item1, JsonUnityHelper.DeserializerSettings);
            _imageList = new List<LoadingTipDescriptor>();
            // Image entries need an ImageName, Character entries a nonzero CharacterId, and Text
            // entries a Message. Entries are filtered before translation, so these checks see the
            // untranslated values.
            _imageList.AddRange(table.Where(t => t.Type == LoadingTipType.Image && !String.IsNullOrEmpty(t.ImageName)));
            _imageList.AddRange(table.Where(t => t.Type == LoadingTipType.Character && t.CharacterId != 0));
            _messageList = table.Where(t => t.Type == LoadingTipType.Text && !String.IsNullOrEmpty(t.Message)).ToList();
            
            // 현지화
            if (pair.Item2 != null)
            {
                var nls = JsonHelper.DeserializeObjectFromData<TranslationTable>(pair.Item2, JsonUnityHelper.DeserializerSettings);
                // Descriptors are changed in place, and the filtered lists hold the same objects,
                // so the translated text shows up through them.
                foreach (var t in table)
                {
                    if (!String.IsNullOrEmpty(t.Message))
                    {
                        t.Message = nls.Str(t.Message);
                    }

                    if (!String.IsNullOrEmpty(t.Name))
                    {
                        t.Name = nls.Str(t.Name);
                    }
                    if (!String.IsNullOrEmpty(t.NamePrefix))
                    {
                        t.NamePrefix = nls.Str(t.NamePrefix);
                    }
                    if (!String.IsNullOrEmpty(t.Description))
                    {
                        t.Description = nls.Str(t.Description);
                    }
                }
            }

            // 호칭, 캐릭터 이름 치환
            foreach (var t in table)
            {
                if (!String.IsNullOrEmpty(t.Message))
                {
                    t.Message = GameStringTranslator.Translate(t.Message);
                }
            }
        }
        else
        {
            _imageList = new List<LoadingTipDescriptor>();
            _messageList = new List<LoadingTipDescriptor>();
        }
    }

    /// <summary>
    /// Only logs errors. It reports an empty list, no entries for patch or game loading, or a rank
    /// range that does not start at 1 or does not reach the top rank. For example, with RankMax
    /// 100, patch entries covering 2 to 50 log "(2 ~ 50)".
    /// </summary>
    private static void VadlidateDataList(List<LoadingTipDescriptor> list, string targetName)
    {
        if (list.Any() == false)
        {
            _logger.ErrorFormat("LoadingTip ERROR - there is no valid {0}", targetName);
        }

        // 랭크 범위 체크
        // 각 로딩씬에서 사용하는 데이터, 아무데서도 사용하지 않는 데이터 - 게임을 진행하기에는 문제가 없지만 확인
        var dic = new Dictionary<LoadingScreenType, ValidateInfo>
        {
            {LoadingScreenType.Patch, new ValidateInfo { MinRank = short.MaxValue, MaxRank = 0, Count = 0 }},
            {LoadingScreenType.Game, new ValidateInfo { MinRank = short.MaxValue, MaxRank = 0, Count = 0 }}
        };

        foreach (var t in list)
        {
            if (t.ShowOnPatchLoading)
            {
                dic[LoadingScreenType.Patch].MinRank = (short)Math.Min(dic[LoadingScreenType.Patch].MinRank, t.RankMin);
                dic[LoadingScreenType.Patch].MaxRank = (short)Math.Max(dic[LoadingScreenType.Patch].MaxRank, t.RankMax);
                dic[LoadingScreenType.Patch].Count++;
            }

            if (t.ShowOnGameLoading)
            {
                dic[LoadingScreenType.Game].MinRank = (short)Math.Min(dic[LoadingScreenType.Game].MinRank, t.RankMin);
                dic[LoadingScreenType.Game].MaxRank = (short)Math.Max(dic[LoadingScreenType.Game].MaxRank, t.RankMax);
                dic[LoadingScreenType.Game].Count++;
            }
        }

        if (dic[LoadingScreenType.Patch].Count == 0)
        {
            _logger.ErrorFormat("LoadingTip ERROR - No {0} Data For PatchLoading", targetName);
        }
        if (dic[LoadingScreenType.Game].Count == 0)
        {
            _logger.ErrorFormat("LoadingTip ERROR - No {0} Data For GameLoading", targetName);
        }

        // Uses GameRule.Data.RankMax when rule data is loaded. Otherwise it uses the largest
        // RankMax seen, which makes the upper check pass by construction.
        var maxRank = GameRule.Data != null ? GameRule.Data.RankMax : Math.Max(dic[LoadingScreenType.Patch].MaxRank, dic[LoadingScreenType.Game].MaxRank);
        {
            var minRank = dic[LoadingScreenType.Patch].MinRank;
            var maxRank2 = dic[LoadingScreenType.Patch].MaxRank;
            if (dic[LoadingScreenType.Patch].Count > 0)
            {
                if (minRank > 1 || maxRank2 < maxRank)
                {
                    _logger.ErrorFormat("LoadingTip ERROR - {0} Rank Range Error ({1} ~ {2}) - PatchLoading", targetName, minRank, maxRank2);
                }
            }
        }
        {
            var minRank = dic[LoadingScreenType.Game].MinRank;
            var maxRank2 = dic[LoadingScreenType.Game].MaxRank;
            if (dic[LoadingScreenType.Game].Count > 0)
            {
                if (minRank > 1 || maxRank2 < maxRank)
                {
                    _logger.ErrorFormat("LoadingTip ERROR - {0} Rank Range Error ({1} ~ {2}) - GameLoading", targetName, minRank, maxRank2);
                }
            }
        }
    }

    private class ValidateInfo
    {
        public short MinRank;
        public short MaxRank;
        public short Count;
    }

    /// <summary>
    /// Creates a new instance on every show, attached to the UI root at unit scale and inactive. If
    /// the instance can't be created, it logs and leaves _loadingScreen null for the caller to
    /// check.
    /// </summary>
    private void LoadLoadingScreen()
    {
        var prefab = Resources.Load<LoadingScreen>("LoadingScreen");

        _loadingScreen = Instantiate(prefab) as LoadingScreen;

        if (_loadingScreen == null)
        {
            _logger.Error("could not load LoadingScreen prefab");
            return;
        }

        _loadingScreen.transform.parent = _uiRoot.transform;
        _loadingScreen.transform.localScale = Vector3.one;
        _loadingScreen.gameObject.SetActive(false);
    }

    public IEnumerator ProcessShowLoadingScreen(LoadingScreenArgument arg)
    {
        if (!IsInitialized) yield break;
        if (!IsArgumentValid(arg)) yield break;

        LoadLoadingScreen();

        if (_loadingScreen == null)
        {
            yield break;
        }

        _loadingScreenType = arg.Type;
        // The current height is saved before it is overridden so that ProcessHideLoadingScreen can
        // put it back.
        _manualHeightToRestore = _uiRoot.manualHeight;
        _uiRoot.manualHeight = UiUtility.GetUiFitInfo().AffectedHeight;

        // The weighted lists are rebuilt for each argument, so each show only offers tips whose
        // CanShow accepts that argument.
        _simpleImageList = GetSimpleList(_imageList, arg);
        _simpleMessageList = GetSimpleList(_messageList, arg);

        _refreshSeconds = arg.Type == LoadingScreenType.Patch ? G.GameSettings.LoadingTipRefreshSeconds : float.MaxValue;
        _loadingScreen.gameObject.SetActive(true);

        if (_refreshScreenTimer == null)
        {
            _refreshScreenTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
        }
        
        // Shows a first tip or frame at once. RefreshScreen then starts the timer, which sets when
        // the next refresh happens.
        RefreshScreen();
        _loadingScreen.SetPercentage(0.0f, 0.0f, 0.0f);

        // A positive CounterMax turns on the status label, starting at 0 of CounterMax. Otherwise
        // the label is disabled.
        if (arg.CounterMax > 0)
        {
            yield return StartCoroutine(ProcessEnableProgressCounter());
            yield return StartCoroutine(ProcessUpdateStatus(0, arg.CounterMax));
        }
        else
        {
            yield return StartCoroutine(ProcessDisableProgressCounter());
        }
    }

    /// <summary>
    /// None is always rejected, and a Game screen also needs a nonzero StageId. Patch and any other
    /// type pass.
    /// </summary>
    private static bool IsArgumentValid(LoadingScreenArgument arg)
    {
        if (arg.Type == LoadingScreenType.None)
        {
            return false;
        }

        if (arg.Type == LoadingScreenType.Game && arg.StageId == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Keeps only entries that CanShow accepts for this argument. Each entry is weighted by base
    /// plus bonus probability and remembers its index in the source list.
    /// </summary>
    private static List<SimpleLoadingTipInfo> GetSimpleList(List<LoadingTipDescriptor> list, LoadingScreenArgument arg)
    {
        var infos = new List<SimpleLoadingTipInfo>();

        for (var i = 0; i < list.Count; i++)
        {
            var d = list[i];

            if (d.CanShow(arg))
            {
                infos.Add(new SimpleLoadingTipInfo
                {
                    Probability = d.Probability + d.GetBonusProbability(arg),
                    DescriptorIndex = i
                });
            }
        }

        return infos;
    }
    
    /// <summary>
    /// Returns while the timer is active, so a refresh happens at most once per interval. Patch
    /// screens only advance the cartoon image. Other screens set a tip image (skipped on low
    /// profile) and a message, and a null message leaves the previous text in place.
    /// </summary>
    private void RefreshScreen()
    {
        if (_refreshScreenTimer == null || _refreshScreenTimer.Active)
        {
            return;
        }

        if (_loadingScreenType == LoadingScreenType.Patch)
        {
            if (CommonConst.SystemProfile != SystemProfile.LowProfile)
            {
                _loadingScreen.SetCartoonImage(_cartoonImageIndex);
                _cartoonImageIndex++;
            }
        }
        else
        {
            if (CommonConst.SystemProfile != SystemProfile.LowProfile)
            {
                var tipInfo = GetNextTipInfo();
                _loadingScreen.SetTipImageInfo(tipInfo);
            }
            
            var coloredMessage = GetNextTipColoredMessage();
            if (!String.IsNullOrEmpty(coloredMessage))
            {
                _loadingScreen.SetTipMessage(coloredMessage);
            }
        }

        _refreshScreenTimer.Start(_refreshSeconds);
    }

    private LoadingTipDescriptor GetNextTipInfo()
    {
        // A result of -1 yields null.
        var index = PickIndex(_simpleImageList);
        return index >= 0 ? _imageList[_simpleImageList[index].DescriptorIndex] : null;
    }

    private string GetNextTipColoredMessage()
    {
        var index = PickIndex(_simpleMessageList);
        return index >= 0 ? _messageList[_simpleMessageList[index].DescriptorIndex].Message : null;
    }

    /// <summary>
    /// Draws uniformly up to the weight total and subtracts weights in order, and the first entry
    /// that drives the remainder below zero wins. For weights 1 and 3, a draw of 2.5 becomes 1.5
    /// and then -1.5, which picks index 1. An empty list, a zero total, or a draw equal to the
    /// total ends at -1.
    /// </summary>
    private static int PickIndex(List<SimpleLoadingTipInfo> list)
    {
        var totalProbS = 0.0f;
        foreach (var info in list) totalProbS += info.Probability;

        return PickIndex(list, Random.Range(0.0f, totalProbS));
    }

    private static int PickIndex(IEnumerable<SimpleLoadingTipInfo> list, float d)
    {
        var index = 0;

        foreach (var info in list)
        {
            d -= info.Probability;
            if (d < 0.0f)
            {
                return index;
            }
            index++;
        }

        return -1;
    }

    /// <summary>
    /// These coroutines finish on their first step. They touch _loadingScreen directly, so call
    /// them only between ProcessShowLoadingScreen and ProcessHideLoadingScreen.
    /// </summary>
    public IEnumerator ProcessEnableProgressCounter()
    {
        if (!IsInitialized) yield break;
        _loadingScreen.EnableStatusMessage();
    }

    public IEnumerator ProcessDisableProgressCounter()
    {
        if (!IsInitialized) yield break;
        _loadingScreen.DisableStatusMessage();
    }

    public void UpdateProgress(float percentage)
    {
        if (!IsInitialized) return;
        _loadingScreen.SetPercentage(percentage, 0.0f, 0.0f);
    }    

    public IEnumerator ProcessUpdateProgress(float percentage, float targetPercent = 0.0f, float progressDuration = 0.0f)
    {
        if (!IsInitialized) yield break;
        _loadingScreen.SetPercentage(percentage, targetPercent, progressDuration);
    }

    public IEnumerator ProcessUpdateStatus(int count, int counterMax, string message = null)
    {
        if (!IsInitialized) yield break;
        _loadingScreen.SetStatusLabel(count, counterMax, message);
    }

    /// <summary>
    /// Detaches and destroys the instance, stops the timer, drops the filtered lists and restores
    /// the saved UI root height. The next show instantiates a fresh screen.
    /// </summary>
    public IEnumerator ProcessHideLoadingScreen()
    {
        if (!IsInitialized) yield break;

        if (_loadingScreen != null)
        {
            _loadingScreen.DeactivateProgressBar();
        }

        if (_loadingScreen != null)
        {
            _loadingScreen.transform.parent = null;
            Destroy(_loadingScreen.gameObject);
            _loadingScreen = null;
        }

        _refreshScreenTimer.Stop();
        _simpleImageList = null;
        _simpleMessageList = null;
        _uiRoot.manualHeight = _manualHeightToRestore;
    }
}
