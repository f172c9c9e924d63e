/*
 * Drives a stack of UI pages: pages are registered by name from child objects, either a page
 * already in the scene or a scene anchor whose page is loaded on first use, and GoTo, ReplaceTo
 * and GoBack move through a history list whose last entry is the page on screen. Each move goes
 * through SetPage, which loads the target if needed through the LoadPage coroutine and then
 * SetPageInternal. SetPageInternal runs OnPageLoad once per page, then either switches pages at
 * once or starts one of the tween transitions, and raises PageChanged with its music handling.
 * Tweens from a previous transition are completed before a new one starts, and OnPageShowDone runs
 * only after the switch or animation has finished. AddPageHistory followed by AddPageHistoryDone
 * is a separate two-step path that pushes an entry first and shows it later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class PageNavigator : MonoBehaviour
{
    #region Logging

    private static readonly Common.Logging.ILog _logger = Common.Logging.LogManager.GetLogger("PageNavigator");

    #endregion

    private const float TransitionTime = 0.2f;

    #region public interfaces

    /// <summary>
    /// Describes how one page hands over to the next; Parameter is read only by the Zoom type, as
    /// the local point the zoom heads toward.
    /// </summary>
    public class PageTransition
    {
        public enum TransitionType
        {
            HorizontalSlide,
            VerticalSlide,
            FadeAlpha,
            FadeBlack,
            Zoom,
        }

        public TransitionType Type;
        public Vector2 Parameter;

        /// <summary>
        /// Shared preset instances for the four types that need no Parameter; Zoom has no preset
        /// because its point must be given.
        /// </summary>
        public static PageTransition HorizontalSlide = new PageTransition { Type = TransitionType.HorizontalSlide };
        public static PageTransition VerticalSlide = new PageTransition { Type = TransitionType.VerticalSlide };
        public static PageTransition FadeAlpha = new PageTransition { Type = TransitionType.FadeAlpha };
        public static PageTransition FadeBlack = new PageTransition { Type = TransitionType.FadeBlack };
    }

    /// <summary>
    /// Raised with the new page's name and item each time a page is shown, right after the show
    /// starts and before any transition animation ends.
    /// </summary>
    public event Action<string, PageItem> PageChanged;

    /// <summary>
    /// Depth is the number of history entries, so it is 0 before the first GoTo and 1 on the first
    /// page.
    /// </summary>
    public int CurrentDepth { get { return this._history.Count; } }
    /// <summary>
    /// The page-returning properties below read the last history entry (current) or the second-last
    /// one (previous) and fall back to an empty string or null when the history is too short.
    /// </summary>
    public string CurrentPageName { get { return this._history.Count > 0 ? this._history.Last().Page.Name : string.Empty; } }
    public PageItem CurrentPageItem { get { return this._history.Count > 0 ? this._history.Last().Page.Item : null; } }
    public string PreviousPageName { get { return this._history.Count > 1 ? this._history[this._history.Count - 2].Page.Name : string.Empty; } }
    public PageItem PreviousPageItem { get { return this._history.Count > 1 ? this._history[this._history.Count - 2].Page.Item : null; } }

    #endregion

    /// <summary>
    /// When non-empty, GoTo and GoBack only succeed if their target page has this exact name;
    /// LockPage with null or an empty string lifts the lock. AddPageHistory does not check it.
    /// </summary>
    private string _lockedPageName = null;

    /// <summary>
    /// One registered page. Item is null for an anchor page until LoadPage fills it, and Inited
    /// records that OnPageLoad has already been called so it runs once per page.
    /// </summary>
    private class PageEntity
    {
        public string Name;
        public PageItem Item;   //已有值表示已load

        public PartialSceneAnchor SceneAnchor;
        /// <summary>
        /// Name of the child under the anchor that holds the page; null means LoadPage takes the
        /// anchor's first child.
        /// </summary>
        public string SceneAnchorPageName;

        public bool Inited;
    }

    /// <summary>
    /// One step of navigation history. Parameter is handed to OnPageShow each time this entry is
    /// shown, and OutroTransition is the transition used when leaving this entry forward, which
    /// GoBack reuses to return to it.
    /// </summary>
    private class HistoryEntity
    {
        public PageEntity Page;
        public object Parameter;
        public PageTransition OutroTransition;
    }

    /// <summary>
    /// Keyed by prefix plus child name, or prefix plus "child.subpage" for anchors with sub-pages.
    /// </summary>
    private readonly Dictionary<string, PageEntity> _pageMap = new Dictionary<string, PageEntity>();
    private readonly List<HistoryEntity> _history = new List<HistoryEntity>();

    public string LastPageChangedNotifiedPageName { get; private set; }

	private bool _isAudioControllerLoaded = false;

    #region debug info

    public IEnumerable<PageItem> Pages
    {
        get
        {
            List<PageItem> pageList = new List<PageItem>();
            using (Dictionary<string, PageEntity>.Enumerator enumerator = this._pageMap.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, PageEntity> currentKV = enumerator.Current;
                    pageList.Add(currentKV.Value.Item);
                }
            }

            return pageList;
        }
    }

    #endregion

    /// <summary>
    /// Gives the page on screen its hide call with true as the argument when the navigator is
    /// destroyed; other pages are not notified.
    /// </summary>
    protected void OnDestroy()
    {
        if (this.CurrentPageItem != null)
        {
            this.CurrentPageItem.OnPageHide(true);
        }
    }

    /// <param name="root">Root should contain many of child with PageItem component</param>
    public void AddPages(GameObject root, string prefix)
    {
        Transform rootTransform = root.transform;
        for (int i = 0; i < rootTransform.childCount; i++)
        {
            GameObject goChild = rootTransform.GetChild(i).gameObject;

            PageItem item = goChild.GetComponent<PageItem>();
            if (item != null)
            {
                // initialized at start, should be the child of page navigator, show == setactive(true)
                string name = goChild.name;
                // Points the page back at this navigator's GameObject before any show call reaches
                // it.
                item.Controller = this.gameObject;
                this._pageMap.Add(prefix + name, new PageEntity { Name = prefix + name, Item = item, Inited = false });

                goChild.SetActive(false);
            }
            else
            {
                PartialScenePageAnchor anchor = rootTransform.GetChild(i).GetComponent<PartialScenePageAnchor>();
                if (anchor != null)
                {
                    if (anchor.SubPages == null || anchor.SubPages.Length == 0)
                    {
                        string pname = goChild.name;
                        this._pageMap.Add(prefix + pname, new PageEntity { 
                            Name = prefix + pname, 
                            SceneAnchor = goChild.GetComponent<PartialSceneAnchor>(), 
                            SceneAnchorPageName = null, 
                            Inited = false 
                        });
                    }
                    else
                    {
                        // Example: an anchor child "Shop" with sub-pages "A" and "B" and prefix
                        // "UI." registers "UI.Shop.A" and "UI.Shop.B", both sharing the same scene
                        // anchor and differing only in the child name LoadPage will look up.
                        for (int j = 0; j < anchor.SubPages.Length; ++j)
                        {
                            string pname = goChild.name + "." + anchor.SubPages[j];
                            this._pageMap.Add(prefix + pname, new PageEntity { 
                                Name = prefix + pname, 
                                SceneAnchor = goChild.GetComponent<PartialSceneAnchor>(), 
                                SceneAnchorPageName = anchor.SubPages[j], 
                                Inited = false 
                            });
                        }
                    }
                }
            }
        }
    }

    #region commands

    /// <summary>
    /// Returns to the previous history entry. It refuses, returning false and leaving history
    /// unchanged, when there is no previous entry, when the current page's anchor is not linked or
    /// its item is not loaded, when the page sets the intercepted flag in OnBackRequested, or when
    /// a lock names another page.
    /// </summary>
    public bool GoBack()
    {
        if (this._history.Count < 2)
        {
            return false;
        }

        _logger.InfoFormat("GoBack({0})", this._history[this._history.Count-2].Page.Name);

        HistoryEntity oldEntity = this._history[this._history.Count - 1];
        
        if(oldEntity.Page.SceneAnchor != null && oldEntity.Page.SceneAnchor.State != PartialSceneAnchor.LinkState.Linked)
        {
            return false;
        }

        if (oldEntity.Page.Item == null)
        {
            return false;
        }

        bool intercepted = false;
        // The current page gets a chance to handle back itself, for example to close something of
        // its own, before any history is touched.
        oldEntity.Page.Item.OnBackRequested(ref intercepted);
        if (intercepted)
        {
            return false;
        }

        string pageName = this._history[this._history.Count - 2].Page.Name;
        if (!string.IsNullOrEmpty(this._lockedPageName) && (this._lockedPageName != pageName))
        {
            _logger.InfoFormat("GoBack({0}) is canceled by PageLock({1})", pageName, this._lockedPageName);
            return false;
        }

        HistoryEntity newEntity = this._history[this._history.Count - 2];
        // The current entry is dropped before SetPage, so the properties already report the
        // previous page while it is being shown.
        this._history.RemoveAt(this._history.Count - 1);
        // Uses the transition stored on the page being returned to when it was left, played with
        // forward false so slides and zooms run in reverse.
        this.SetPage(oldEntity, newEntity, false, newEntity.OutroTransition);
        return true;
    }
    
    /// <summary>
    /// Pushes a new history entry for the named page and shows it; only a page lock makes it return
    /// false. An unregistered name makes the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public bool GoTo(string pageName, object parameter = null, PageTransition transition = null)
    {
        _logger.InfoFormat("GoTo({0})", pageName);
        
        if (!string.IsNullOrEmpty(this._lockedPageName) && (this._lockedPageName != pageName))
		{
			_logger.InfoFormat("GoTo({0}) is canceled by PageLock({1})", pageName, this._lockedPageName);
			return false;
		}

        HistoryEntity oldEntity = (this._history.Count > 0) ? this._history[this._history.Count - 1] : null;
        if (oldEntity != null)
        {
            // The transition is recorded on the page being left so that a later GoBack to it plays
            // the same kind of animation.
            oldEntity.OutroTransition = transition;
        }

        HistoryEntity newEntity = new HistoryEntity { Page = this._pageMap[pageName], Parameter = parameter };
        // The entry is pushed before SetPage, so when the page still has to load, history already
        // names the new page while the old one stays visible.
        this._history.Add(newEntity);
        this.SetPage(oldEntity, newEntity, true, transition);
        return true;
    }

    /// <summary>
    /// Replaces the parameter stored on the top entry only when its name matches, so a caller
    /// cannot change another page's parameter; the new value is used the next time that entry is
    /// shown, such as after a GoBack to it.
    /// </summary>
    public bool SetCurrentPageParameter(string pageName, object parameter)
    {
        if (this._history.Count < 1)
        {
            return false;
        }

        HistoryEntity entity = this._history[this._history.Count - 1];
        if (entity.Page.Name != pageName)
        {
            return false;
        }

        _logger.InfoFormat("SetCurrentPageParameter() at {0}", entity.Page.Name);
        entity.Parameter = parameter;
        return true;
    }

    /// <summary>
    /// Goes to the page and then removes the entry below it, so back skips the replaced page.
    /// Example: history [A, B], ReplaceTo C gives [A, B, C] then [A, C], and GoBack from C returns
    /// to A with the transition A stored when it went to B.
    /// </summary>
    public bool ReplaceTo(string pageName, object parameter = null, PageTransition transition = null)
    {
        _logger.InfoFormat("ReplaceTo({0})", pageName);

        if (!this.GoTo(pageName, parameter, transition))
        {
            return false;
        }
        
        if (this._history.Count > 1)
        {
            this._history.RemoveAt(this._history.Count - 2);
        }
        return true;
    }

    public void LockPage(string pageName)
    {
        _logger.InfoFormat("LockPage({0})", pageName);
        this._lockedPageName = pageName;
    }

    #endregion
    
    /// <summary>
    /// 新增page history, UI page 正由page server controlling
    /// 經由 AddPageHistoryDone，觸發所有動作
    /// </summary>
    public void AddPageHistory(string pageName, object parameter = null, PageTransition transition = null)
    {
        // Records the outro transition on the current top entry, as GoTo does, but shows nothing
        // and ignores the page lock; nothing changes on screen until AddPageHistoryDone.
        if (this._history.Count > 0)
        {
            this._history[this._history.Count - 1].OutroTransition = transition;
        }

        HistoryEntity newEntity = new HistoryEntity { Page = this._pageMap[pageName], Parameter = parameter };
        this._history.Add(newEntity);
    }

    /// <summary>
    /// 當page已load完畢，觸發所有動作
    /// </summary>
    public void AddPageHistoryDone()
    {
        // Works on the top entry only, so several AddPageHistory calls followed by one
        // AddPageHistoryDone show just the last page pushed.
        HistoryEntity newEntity = this._history[this._history.Count - 1];
        _logger.InfoFormat("AddPageHistoryDone({0})", newEntity.Page.Name);

        if (newEntity.Page.Item != null)
        {
            AddPageHistoryDoneInternal();
        }
        else
        {
            StartCoroutine(this.LoadPage(
                newEntity.Page,
                (PageEntity page) =>
                {
                    AddPageHistoryDoneInternal();
                    return;
                }));
        }
    }

    /// <summary>
    /// Shows the top entry without any transition animation, always with forward true, and calls
    /// OnPageShowDone straight away rather than one frame later.
    /// </summary>
    private void AddPageHistoryDoneInternal()
    {
        //將不是history上一層的，setActive false
        for (int i = 0; i < this._history.Count - 1; i++)
        {
            PageEntity preEntity = this._history[i].Page;
            // Entries whose item is still null, or whose object is already inactive, are left
            // alone so OnPageHide is not called twice.
            if (preEntity.Item != null
                && preEntity.Item.gameObject.activeSelf)
            {
                preEntity.Item.OnPageHide(false);
                preEntity.Item.gameObject.SetActive(false);
            }
        }

        //將history最後一個，加到畫面裡，並檢查是否init
        HistoryEntity newEntity = this._history[this._history.Count - 1];
        if (!newEntity.Page.Inited)
        {
            newEntity.Page.Inited = true;
            newEntity.Page.Item.OnPageLoad();
        }

        // Clears any position, scale or alpha left over from an earlier transition before the page
        // is made visible.
        ResetPageTransitionState(newEntity.Page.Item.gameObject);
        newEntity.Page.Item.gameObject.SetActive(true);
        newEntity.Page.Item.OnPageShow(newEntity.Parameter, true);
        NotifyPageChanged(newEntity.Page);
        newEntity.Page.Item.OnPageShowDone();
    }

    /// <summary>
    /// Ensures a page's Item is set and then calls onLoad. For an anchor page it waits for the
    /// anchor to link, takes either the first child or the named child, connects it to this
    /// navigator and localizes its UI before the callback.
    /// </summary>
    private IEnumerator LoadPage(PageEntity page, Action<PageEntity> onLoad)
    {
        if (page.Item != null)
        {
            onLoad(page);
            yield break;
        }

        if (page.SceneAnchor.State != PartialSceneAnchor.LinkState.Linked)
        {
            // Waiting on the nested coroutine holds this one until TryLinkAsync finishes, so the
            // anchor's children exist before the lookup below.
            yield return StartCoroutine(page.SceneAnchor.TryLinkAsync());
        }

        // assume the targeted page item is a child node of the scene anchor node. do more node check if needed
        if (page.SceneAnchor.transform.childCount == 0)
        {
            _logger.InfoFormat("LoadPage encounter a zero-child case ({0})", page.SceneAnchor.SubSceneName);
            // With no children after linking, it logs and waits a single frame before the lookup
            // continues.
            yield return null;
        }

        page.Item = (string.IsNullOrEmpty(page.SceneAnchorPageName))
            ? page.SceneAnchor.transform.GetChild(0).GetComponent<PageItem>()
            : page.SceneAnchor.transform.Find(page.SceneAnchorPageName).GetComponent<PageItem>();

        page.Item.Controller = gameObject;

        G.UiManager.LocalizeUi(page.Item.gameObject);
        
        onLoad(page);
    }

    /// <summary>
    /// Entry point for every history move; when the page needs loading, the switch happens on a
    /// later frame from the LoadPage callback.
    /// </summary>
    private void SetPage(
            HistoryEntity oldEntity,
            HistoryEntity newEntity,
            bool forward,
            PageTransition transition)
    {
        if (newEntity.Page.Item != null)
        {
            this.SetPageInternal(oldEntity, newEntity, forward, transition);
        }
        else
        {
            StartCoroutine(this.LoadPage(
                newEntity.Page,
                (PageEntity page) =>
                {
                    this.SetPageInternal(oldEntity, newEntity, forward, transition);
                    return;
                }));
        }
    }

    /// <summary>
    /// Order matters here: earlier tweens are finished first, then OnPageLoad runs once, then the
    /// switch or transition starts, and PageChanged is raised last, without waiting for the
    /// animation.
    /// </summary>
    private void SetPageInternal(
            HistoryEntity oldEntity,
            HistoryEntity newEntity,
            bool forward,
            PageTransition transition)
    {
        // A transition started while another is still running would otherwise have two tweens
        // driving the same position, scale or alpha.
        MakeTransitionComplete();

        if (!newEntity.Page.Inited)
        {
            newEntity.Page.Inited = true;
            newEntity.Page.Item.OnPageLoad();
        }

        // The very first page, and any move with no transition, switches instantly.
        if (oldEntity == null || transition == null)
        {
            this.SwitchPages(oldEntity, newEntity, forward, null);
        }
        else
        {
            switch (transition.Type)
            {
                case PageTransition.TransitionType.HorizontalSlide:
                case PageTransition.TransitionType.VerticalSlide:
                    this.TransitionSlide(oldEntity, newEntity, forward, transition);
                    break;
                case PageTransition.TransitionType.FadeAlpha:
                    this.TransitionFadeAlpha(oldEntity, newEntity, forward, transition);
                    break;
                case PageTransition.TransitionType.FadeBlack:
                    this.TransitionFadeBlack(oldEntity, newEntity, forward, transition);
                    break;
                case PageTransition.TransitionType.Zoom:
                    this.TransitionZoom(oldEntity, newEntity, forward, transition);
                    break;
                default:
                    // Any value outside the five listed types is rejected with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }

        NotifyPageChanged(newEntity.Page);
    }

    /// <summary>
    /// Besides raising PageChanged, applies the page's BGM setting: an empty value leaves the music
    /// as it is, "None" stops it, and any other ID is played unless it is already the current
    /// track.
    /// </summary>
    private void NotifyPageChanged(PageEntity pageEntity)
    {
        this.LastPageChangedNotifiedPageName = pageEntity.Name;

        if (this.PageChanged != null)
        {
            this.PageChanged(pageEntity.Name, pageEntity.Item);
        }

        if (!string.IsNullOrEmpty(pageEntity.Item.BGM))
        {
            if (pageEntity.Item.BGM == "None")
            {
                AudioController.StopMusic();
            }
            else if (null == AudioController.GetCurrentMusic() || AudioController.GetCurrentMusic().audioID != pageEntity.Item.BGM)
            {
				if (this._isAudioControllerLoaded)
				{
					AudioController.PlayMusic(pageEntity.Item.BGM);
				}
				else
				{
					// The first time music is needed the audio controller is loaded
					// asynchronously; its callback sets the Music category volume to 1 or 0 from
					// the config before playing, and only then marks the controller as loaded.
					G.ResourceManager.LoadAudioControllerAsync("BGM_MainScene", false, () =>
					{
						AudioController.SetCategoryVolume("Music", G.Config.Music ? 1f : 0f);
						AudioController.PlayMusic(pageEntity.Item.BGM);
						this._isAudioControllerLoaded = true;
					});
				}
            }
        }
    }

    /// <summary>
    /// Instant switch: the old page is hidden and deactivated before the new one is reset,
    /// activated and shown, and OnPageShowDone follows in the same frame.
    /// </summary>
    private void SwitchPages(HistoryEntity oldEntity, HistoryEntity newEntity, bool forward, PageTransition transition)
    {
        if (oldEntity != null)
        {
            oldEntity.Page.Item.OnPageHide(false);
            oldEntity.Page.Item.gameObject.SetActive(false);
        }

        ResetPageTransitionState(newEntity.Page.Item.gameObject);
        newEntity.Page.Item.gameObject.SetActive(true);
        newEntity.Page.Item.OnPageShow(newEntity.Parameter, forward);

        newEntity.Page.Item.OnPageShowDone();
    }

    #region page animation & method

    /// <summary>
    /// Every tween started by a transition is collected here so the next SetPageInternal can finish
    /// them.
    /// </summary>
    private List<Tweener> _transitionTweeners = new List<Tweener>();

    private void MakeTransitionComplete()
    {
        foreach (Tweener tween in this._transitionTweeners)
        {
            if (!tween.isComplete)
            {
                tween.Complete();
            }
        }

        this._transitionTweeners.Clear();
    }

    /// <summary>
    /// Puts a page back to its resting state: local position zero, scale one, and alpha one on its
    /// own UIPanel if it has one.
    /// </summary>
    private void ResetPageTransitionState(GameObject go)
    {
        Transform tr = go.transform;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;

        UIPanel panel = go.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.alpha = 1.0f;
        }
    }

    /// <summary>
    /// Moves every UIPanel under the page, inactive ones included, into a depth band starting at
    /// baseDepth while keeping its offset inside the 1–4 or 5–8 range. Example: with baseDepth 5 a
    /// panel at depth 3 becomes 5 + (3 - 1) = 7 and one at depth 6 becomes 5 + (6 - 5) = 6; depths
    /// 0, 9 and above are left unchanged.
    /// </summary>
    private void ResetPageDepth(GameObject go, int baseDepth)
    {
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel panel in panels)
        {
			if( panel.depth >= 1 && panel.depth < 5 )	//only use depth 1 ~ 4 (and 0 for fixed layer which is unused in PageItem)
			{
				panel.depth = baseDepth + ( panel.depth - 1 );
			}
			else if( panel.depth >= 5 && panel.depth < 9 )	//only use depth 5 ~ 8 (and 9 for popup which is unused in PageItem)
			{
				panel.depth = baseDepth + ( panel.depth - 5 );
			}
        }
    }

    /// <summary>
    /// 水平或垂直滑動
    /// </summary>
    private void TransitionSlide(HistoryEntity oldEntity, HistoryEntity newEntity, bool forward, PageTransition transition)
    {
        // Forward horizontal: the new page starts one screen width to the right and the old one
        // slides to minus one width; going back mirrors this. Vertical forward starts the new page
        // one height below, with the old page moving up.
        Vector3 direction = Vector3.zero;
        if (transition.Type == PageTransition.TransitionType.HorizontalSlide)
        {
            direction.x = forward ? G.UiManager.Width : -G.UiManager.Width;
        }
        else
        {
            direction.y = forward ? -G.UiManager.Height : G.UiManager.Height;
        }

        oldEntity.Page.Item.OnPageHide(false);

        this._transitionTweeners.Add(TweenUtility.TweenTo(
            oldEntity.Page.Item.gameObject.transform,
            "localPosition",
            -direction,
            TransitionTime,
            TweenCallback: () =>
            {
                // The old page is only deactivated once its slide ends, so both pages are visible
                // during the move.
                oldEntity.Page.Item.gameObject.SetActive(false);
            }));

        GameObject go = newEntity.Page.Item.gameObject;
        this.ResetPageTransitionState(go);
        go.SetActive(true);
        go.transform.localPosition = direction;

        this._transitionTweeners.Add(TweenUtility.TweenTo(
            go.transform,
            "localPosition",
            Vector3.zero,
            TransitionTime,
            TweenCallback: () =>
            {
                // OnPageShowDone is delayed until the slide finishes, and then by one more frame
                // inside OnSetPageDone.
                this.StartCoroutine(this.OnSetPageDone(newEntity.Page));
            }));

        // OnPageShow runs at the start of the slide, not when it ends.
        newEntity.Page.Item.OnPageShow(newEntity.Parameter, forward);
    }

    /// <summary>
    /// 透明度動畫
    /// </summary>
    private void TransitionFadeAlpha(HistoryEntity oldEntity, HistoryEntity newEntity, bool forward, PageTransition transition)
    {
        oldEntity.Page.Item.OnPageHide(false);

        GameObject oldGo = oldEntity.Page.Item.gameObject;
        // The old page moves to the lower band (base 1) and the new one to the upper band (base
        // 5), so the fading-in page draws on top of the old one.
        ResetPageDepth(oldGo, 1);

        GameObject newGo = newEntity.Page.Item.gameObject;
        ResetPageTransitionState(newGo);
        ResetPageDepth(newGo, 5);

        UIPanel newPanel = newGo.GetComponent<UIPanel>();
        // The new page's own UIPanel is required here; it starts fully transparent so the 0.2
        // second tween can raise it to 1.
        newPanel.alpha = 0f;
        newGo.SetActive(true);

        _transitionTweeners.Add(TweenUtility.TweenTo(
            newPanel,
            "alpha",
            1f,
            TransitionTime,
            TweenCallback: () =>
            {
                oldGo.SetActive(false);
                // After the fade the new page is put back into the lower band, ready to be the old
                // page in a later transition.
                this.ResetPageDepth(newGo, 1);
                this.StartCoroutine(this.OnSetPageDone(newEntity.Page));
            }));

        newEntity.Page.Item.OnPageShow(newEntity.Parameter, forward);
    }

    /// <summary>
    /// Fades the old page's alpha to 0 and the new page's alpha from 0 to 1 over the same 0.14
    /// seconds, both tweens starting together; unlike TransitionFadeAlpha, panel depths are not
    /// changed.
    /// </summary>
    private void TransitionFadeBlack(HistoryEntity oldEntity, HistoryEntity newEntity, bool forward, PageTransition transition)
    {
        UIPanel oldPanel = oldEntity.Page.Item.GetComponent<UIPanel>();
        oldEntity.Page.Item.OnPageHide(false);

        this._transitionTweeners.Add(TweenUtility.TweenTo(
            oldPanel,
            "alpha",
            0f,
            0.14f,
            TweenCallback: () =>
            {
                oldEntity.Page.Item.gameObject.SetActive(false);
            }));

        UIPanel newPanel = newEntity.Page.Item.GetComponent<UIPanel>();
        GameObject newGo = newEntity.Page.Item.gameObject;
        ResetPageTransitionState(newGo);
        newPanel.alpha = 0f;
        newGo.SetActive(true);
        _transitionTweeners.Add(TweenUtility.TweenTo(
            newPanel,
            "alpha",
            1f,
            0.14f,
            TweenCallback: () =>
            {
                this.StartCoroutine(this.OnSetPageDone(newEntity.Page));
            }));

        newEntity.Page.Item.OnPageShow(newEntity.Parameter, forward);
    }

    private void TransitionZoom(HistoryEntity oldEntity, HistoryEntity newEntity, bool forward, PageTransition transition)
    {
        // The clamped target keeps the small page's start point within 70% of the half screen
        // size. Example: with a width of 1000 and Parameter.x of 500, target.x is clamped to 350
        // while targetUnscaled.x stays 500.
        Vector3 target = new Vector3(
            Mathf.Clamp(transition.Parameter.x, -0.7f * G.UiManager.Width * 0.5f, 0.7f * G.UiManager.Width * 0.5f),
            Mathf.Clamp(transition.Parameter.y, -0.7f * G.UiManager.Height * 0.5f, 0.7f * G.UiManager.Height * 0.5f),
            0f);
        Vector3 targetUnscaled = new Vector3(
            transition.Parameter.x,
            transition.Parameter.y,
            0f);
        
        // Forward zooms into the point: the old page grows to 5x while moving to -4 times the
        // point (-2000 in the example above), and the new page grows from 0.3x at the clamped
        // target to full size at the centre.
        if (forward)    
        {
            oldEntity.Page.Item.OnPageHide(false);
            this._transitionTweeners.Add(TweenUtility.TweenTo(
                oldEntity.Page.Item.gameObject.transform,
                "localPosition",
                targetUnscaled * -4f,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseInQuad
            ));

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                oldEntity.Page.Item.gameObject.transform,
                "localScale",
                new Vector3(5f, 5f, 5f),
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseInQuad,
                TweenCallback: () =>
                {
                    oldEntity.Page.Item.gameObject.SetActive(false);
                }
            ));

            UIPanel newPanel = newEntity.Page.Item.GetComponent<UIPanel>();
            ResetPageTransitionState(newEntity.Page.Item.gameObject);
            // The incoming page is put in the upper depth band so it draws over the enlarging old
            // page, and is returned to base 1 when its scale tween ends.
            ResetPageDepth(newEntity.Page.Item.gameObject, 5);
            newEntity.Page.Item.gameObject.SetActive(true);
            newEntity.Page.Item.gameObject.transform.localPosition = target;

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                newEntity.Page.Item.gameObject.transform,
                "localPosition",
                Vector3.zero,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseInQuad,
                TweenCallback: null
            ));

            newEntity.Page.Item.gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                newEntity.Page.Item.gameObject.transform,
                "localScale",
                Vector3.one,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseInQuad,
                TweenCallback: () =>
                {
                    this.ResetPageDepth(newEntity.Page.Item.gameObject, 1);
                    this.StartCoroutine(this.OnSetPageDone(newEntity.Page));
                }));

            // The new page fades in over 0.1 seconds, half the move time, so it is opaque well
            // before it reaches full size.
            newPanel.alpha = 0f;

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                newPanel,
                "alpha",
                1f,
                0.1f,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseInQuad
            ));
        }
        else
        {
            // Going back reverses the zoom: the old page shrinks to 0.3x toward the unscaled point
            // and fades out over the second 0.1 seconds, while the new page shrinks from 5x at -4
            // times the clamped target back to normal.
            UIPanel oldPanel = oldEntity.Page.Item.GetComponent<UIPanel>();
            oldEntity.Page.Item.OnPageHide(false);
            ResetPageTransitionState(oldEntity.Page.Item.gameObject);
            // The outgoing page takes the upper band here because it is the one shrinking in
            // front; its depth is reset to base 1 as it is deactivated.
            ResetPageDepth(oldEntity.Page.Item.gameObject, 5);

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                oldEntity.Page.Item.gameObject.transform,
                "localPosition",
                targetUnscaled,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseOutQuad
            ));

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                oldEntity.Page.Item.gameObject.transform,
                "localScale",
                new Vector3(0.3f, 0.3f, 0.3f),
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseOutQuad,
                TweenCallback: () =>
                {
                    ResetPageDepth(oldEntity.Page.Item.gameObject, 1);
                    oldEntity.Page.Item.gameObject.SetActive(false);
                }
            ));

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                oldPanel,
                "alpha",
                0f,
                0.1f,
                TweenDelay: 0.1f,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseOutQuad
            ));

            // The returning page's position and scale are set directly below, so
            // ResetPageTransitionState is not used for it.
            newEntity.Page.Item.gameObject.SetActive(true);
            newEntity.Page.Item.gameObject.transform.localPosition = target * -4f;

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                newEntity.Page.Item.gameObject.transform,
                "localPosition",
                Vector3.zero,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseOutQuad
            ));

            newEntity.Page.Item.gameObject.transform.localScale = new Vector3(5f, 5f, 5f);

            this._transitionTweeners.Add(TweenUtility.TweenTo(
                newEntity.Page.Item.gameObject.transform,
                "localScale",
                Vector3.one,
                TransitionTime,
                loopType: LoopType.Restart,
                hasInfiniteLoops: false,
                easeType: EaseType.EaseOutQuad,
                TweenCallback: () =>
                {
                    this.StartCoroutine(this.OnSetPageDone(newEntity.Page));
                }
            ));
        }

        newEntity.Page.Item.OnPageShow(newEntity.Parameter, forward);
    }

    /// <summary>
    /// Runs when a transition's final tween ends; the one-frame wait lets NGUI update layouts
    /// before the page's OnPageShowDone.
    /// </summary>
    private IEnumerator OnSetPageDone(PageEntity page)
    {
        //force ngui to update relative layout
        yield return null;

        page.Item.OnPageShowDone();

        UIPanel[] panels = page.Item.gameObject.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel panel in panels)
        {
            // Every active panel under the page is marked dirty so it redraws with the final
            // position, scale and alpha.
            panel.SetDirty();
        }
    }

    #endregion
}
