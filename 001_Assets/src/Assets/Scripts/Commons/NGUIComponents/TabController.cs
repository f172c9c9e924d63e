/*
 * Runs a tab container for NGUI in which each index pairs one tab button with an optional TabPage.
 * Awake reads a selected and a normal visual style from two template buttons, builds one page
 * entry per button, binds each button's click to its index, styles every button as normal and
 * deactivates every page. Selecting a tab calls OnPageLoad once per page, hides the old page,
 * activates and shows the new one with its parameter, restyles both buttons and raises TabChanged.
 * The host screen drives the rest through NotifyShow, NotifyShowDone and NotifyHide, and
 * NotifyShow picks index 0 when nothing is selected yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for tab pages; TabController calls OnPageLoad once before a page's first show,
/// OnPageShow on each show with the tab parameter, OnPageShowDone after SelectTab or
/// NotifyShowDone, and OnPageHide with false on a switch away or with the host's flag through
/// NotifyHide.
/// </summary>
public class TabPage : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake for every page whose index has a matching tab button; pages beyond the
    /// button count never get it.
    /// </summary>
    [HideInInspector]
    public TabController Controller;

    public virtual void OnPageLoad()
    {
    }

    public virtual void OnPageShow(object parameter)
    {
    }

    public virtual void OnPageShowDone()
    {
    }

    public virtual void OnPageHide(bool onDestroy)
    {
    }
}
/// <summary>
/// 다중 선택 탭 컨테이너를 구현한다.
/// </summary>
public class TabController : MonoBehaviour
{
    /// <summary>
    /// Inited records whether OnPageLoad has already run for this slot; Item is null for buttons
    /// that have no page, and those slots can still be selected and restyled.
    /// </summary>
    private class PageEntity
    {
        public TabPage Item;
        public bool Inited;
    }

    public GameObject[] TabButtons;
    public TabPage[] TabPages;
    public GameObject SelectedTabButton;
    public GameObject NormalTabButton;
    public bool AutoStyle = true;

    /// <summary>
    /// When there are at least two tab buttons, Awake overwrites every normal and selected style
    /// field below from the template buttons, so inspector values only take effect with fewer than
    /// two buttons or after a later change followed by RefreshAllTabButtonStyle.
    /// </summary>
    public string TabButtonNormalSprite;
    public Color TabButtonNormalSpriteColor;
    public Color TabButtonNormalTextColor;
    public Vector3 TabButtonNormalTextPosition;
    public int TabButtonNormalWidth;
    public int TabButtonNormalHeight;
    public int TabButtonNormalFontSize;
    public UILabel.Effect TabButtonNormalEffectStyle;
    public Color TabButtonNormalEffectColor;
    public Vector2 TabButtonNormalEffectDistance;
    public int TabButtonNormalSpriteDepth;
    public int TabButtonNormalLabelDepth;

    public string TabButtonSelectedSprite;
    public Color TabButtonSelectedSpriteColor;
    public Color TabButtonSelectedTextColor;
    public Vector3 TabButtonSelectedTextPosition;
    public int TabButtonSelectedWidth;
    public int TabButtonSelectedHeight;
    public int TabButtonSelectedFontSize;
    public UILabel.Effect TabButtonSelectedEffectStyle;
    public Color TabButtonSelectedEffectColor;
    public Vector2 TabButtonSelectedEffectDistance;
    public int TabButtonSelectedSpriteDepth;
    public int TabButtonSelectedLabelDepth;

    /// <summary>
    /// Holds exactly one entry per TabButtons index, which keeps button, page and style indices
    /// aligned; _currentTabIndex of -1 means no tab is selected.
    /// </summary>
    private List<PageEntity> _pages = new List<PageEntity>();
    private int _currentTabIndex = -1;
    private object _currentTabParameter;
    /// <summary>
    /// Local positions captured in Awake in button order, reused as fixed slots by
    /// RefreshTabButtonPositions.
    /// </summary>
    private List<float> _tabButtonLocalXs = new List<float>();
    private List<float> _tabButtonLocalYs = new List<float>();

    /// <summary>
    /// Raised with the new index after every real switch, including the default selection made by
    /// NotifyShow.
    /// </summary>
    public event Action<int> TabChanged;

	/// <summary>
	/// 현재 보이고 있는 탭페이지의 인덱스를 돌려준다.
	/// </summary>
    public int CurrentTabIndex { get { return _currentTabIndex; } }
    
    protected void Awake()
    {
        // 초기 SelectedTabButton, NormalTabButton에 따라 기본 스타일 정보 설정
        if (TabButtons.Length >= 2)
        {
            // Without explicit templates, button 0 supplies the selected style and button 1 the
            // normal style, so their current looks in the scene define both styles.
            var selectedTab = SelectedTabButton != null ? SelectedTabButton : TabButtons[0];
            var notselectedTab = NormalTabButton != null ? NormalTabButton : TabButtons[1];

            TabButtonSelectedSprite = selectedTab.GetComponent<UIButton>().normalSprite;
            TabButtonSelectedSpriteColor = selectedTab.GetComponent<UIButton>().defaultColor;

            var selectedTabButtonLabel = Utility.FindChildComponent<UILabel>(selectedTab, "Label");
            if (selectedTabButtonLabel != null)
            {
                TabButtonSelectedTextPosition = selectedTabButtonLabel.transform.localPosition;
                TabButtonSelectedTextColor = selectedTabButtonLabel.color;
                TabButtonSelectedFontSize = selectedTabButtonLabel.fontSize;
                TabButtonSelectedEffectStyle = selectedTabButtonLabel.effectStyle;
                TabButtonSelectedEffectColor = selectedTabButtonLabel.effectColor;
                TabButtonSelectedEffectDistance = selectedTabButtonLabel.effectDistance;
                TabButtonSelectedLabelDepth = selectedTabButtonLabel.depth;
            }

            var selectedTabButtonSprite = selectedTab.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
            if (selectedTabButtonSprite != null)
            {
                TabButtonSelectedHeight = selectedTabButtonSprite.height;
                TabButtonSelectedWidth = selectedTabButtonSprite.width;
                TabButtonSelectedSpriteDepth = selectedTabButtonSprite.depth;
            }

            TabButtonNormalSprite = notselectedTab.GetComponent<UIButton>().normalSprite;
            TabButtonNormalSpriteColor = notselectedTab.GetComponent<UIButton>().defaultColor;

            var notSelectedTabButtonLabel = Utility.FindChildComponent<UILabel>(notselectedTab, "Label");
            if (notSelectedTabButtonLabel != null)
            {
                TabButtonNormalTextPosition = notSelectedTabButtonLabel.transform.localPosition;
                TabButtonNormalTextColor = notSelectedTabButtonLabel.color;
                TabButtonNormalFontSize = notSelectedTabButtonLabel.fontSize;
                TabButtonNormalEffectStyle = notSelectedTabButtonLabel.effectStyle;
                TabButtonNormalEffectColor = notSelectedTabButtonLabel.effectColor;
                TabButtonNormalEffectDistance = notSelectedTabButtonLabel.effectDistance;
                TabButtonNormalLabelDepth = notSelectedTabButtonLabel.depth;
            }

            var notSelectedTabButtonSprite = notselectedTab.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();
            if (notSelectedTabButtonSprite != null)
            {
                TabButtonNormalHeight = notSelectedTabButtonSprite.height;
                TabButtonNormalWidth = notSelectedTabButtonSprite.width;
                TabButtonNormalSpriteDepth = notSelectedTabButtonSprite.depth;
            }
        }

        // Page entries follow the button count: with 3 buttons and 2 pages the entries are page 0,
        // page 1 and null, and any extra pages are ignored.
        for (int i = 0; i < TabButtons.Length; i++)
        {
            if (i < TabPages.Length)
            {
                TabPages[i].Controller = this;
                _pages.Add(new PageEntity { Item = TabPages[i], Inited = false });
            }
            else
            {
                _pages.Add(new PageEntity { Item = null, Inited = false });
            }

            // 탭 버튼 위치 정보 저장
            _tabButtonLocalXs.Add(TabButtons[i].transform.localPosition.x);
            _tabButtonLocalYs.Add(TabButtons[i].transform.localPosition.y);

            // The button's index is bound as its click parameter and read back in
            // OnTabButtonClick.
            Utility.BindOnClick(TabButtons[i], OnTabButtonClick, i);

            SetTabButtonStyle(i, false);
        }

        // Pages start inactive and become visible only through a selection.
        for (int i = 0; i < _pages.Count; i++)
        {
            if (_pages[i].Item != null) _pages[i].Item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces entries from the current TabPages array, but only at indices that already exist, so
    /// the list never grows; Inited is reset so OnPageLoad runs again, and the selection is cleared
    /// without calling OnPageHide.
    /// </summary>
    public void RefreshTabPages()
    {
        for (var i = 0; i < TabButtons.Length; i++)
        {
            if (i < _pages.Count)
            {
                _pages[i] = new PageEntity { Item = i < TabPages.Length ? TabPages[i] : null, Inited = false };
            }
        }

        for (var i = 0; i < _pages.Count; i++)
        {
            if (_pages[i].Item != null) _pages[i].Item.gameObject.SetActive(false);
        }

        // The old button is restyled before the index is reset, because SetTabButtonStyle needs a
        // valid index.
        if (_currentTabIndex >= 0) SetTabButtonStyle(_currentTabIndex, false);
        _currentTabIndex = -1;
    }

    private void OnTabButtonClick(GameObject sender)
    {
        var index = sender.GetBoundParameter<int>();
        SelectTab(index);
    }

    /// <summary>
    /// Copies one stored style set onto a button: the UIButton's sprite and color, the child
    /// UILabel named "Label", and the UISprite on the button's tweenTarget.
    /// </summary>
    private void SetTabButtonStyle(int tabIdx, bool selected)
    {
        var button = TabButtons[tabIdx].GetComponent<UIButton>();
        var buttonLabel = Utility.FindChildComponent<UILabel>(TabButtons[tabIdx], "Label");
        var buttonSprite = TabButtons[tabIdx].GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>();

        if (selected)
        {
            button.normalSprite = TabButtonSelectedSprite;
            button.defaultColor = TabButtonSelectedSpriteColor;

            if (buttonLabel != null)
            {
                buttonLabel.transform.localPosition = TabButtonSelectedTextPosition;
                buttonLabel.color = TabButtonSelectedTextColor;
                buttonLabel.fontSize = TabButtonSelectedFontSize;
                buttonLabel.effectStyle = TabButtonSelectedEffectStyle;
                buttonLabel.effectColor = TabButtonSelectedEffectColor;
                buttonLabel.effectDistance = TabButtonSelectedEffectDistance;
                buttonLabel.depth = TabButtonSelectedLabelDepth;
            }

            if (buttonSprite != null)
            {
                buttonSprite.width = TabButtonSelectedWidth;
                buttonSprite.height = TabButtonSelectedHeight;
                buttonSprite.depth = TabButtonSelectedSpriteDepth;
            }
        }
        else
        {
            button.normalSprite = TabButtonNormalSprite;
            button.defaultColor = TabButtonNormalSpriteColor;

            if (buttonLabel != null)
            {
                buttonLabel.transform.localPosition = TabButtonNormalTextPosition;
                buttonLabel.color = TabButtonNormalTextColor;
                buttonLabel.fontSize = TabButtonNormalFontSize;
                buttonLabel.effectStyle = TabButtonNormalEffectStyle;
                buttonLabel.effectColor = TabButtonNormalEffectColor;
                buttonLabel.effectDistance = TabButtonNormalEffectDistance;
                buttonLabel.depth = TabButtonNormalLabelDepth;
            }

            if (buttonSprite != null)
            {
                buttonSprite.width = TabButtonNormalWidth;
                buttonSprite.height = TabButtonNormalHeight;
                buttonSprite.depth = TabButtonNormalSpriteDepth;
            }
        }
    }

    /// <summary>
    /// Reapplies styles to all buttons, marking only the current index as selected; useful after
    /// the style fields are changed in code.
    /// </summary>
    public void RefreshAllTabButtonStyle()
    {
        for (int i = 0; i < TabButtons.Length; i++)
        {
            SetTabButtonStyle(i, i == _currentTabIndex);
        }
    }

    /// <summary>
    /// A disabled button shows its "LockIcon" child sprite, reset to white; enabling hides it.
    /// </summary>
    public void SetButtonEnable(int index, bool enable)
    {
        TabButtons[index].SetTabButtonEnable(enable);

        var lockSprite = TabButtons[index].FindChildComponent<UISprite>("LockIcon");
        if (lockSprite != null)
        {
            lockSprite.gameObject.SetActive(!enable);
            if (!enable) lockSprite.color = Color.white;
        }
    }

    /// <summary>
    /// 지정된 탭 타입에 해당하는 탭 인덱스를 돌려줍니다.
    /// </summary>
    public int GetTabIndex<T>() where T : Component
    {
        // Returns the first index in order whose page carries a T component, skipping empty slots,
        // or -1 when none matches.
        for (var i = 0; i < _pages.Count; i++)
        {
            if (_pages[i].Item == null)
                continue;

            var page = _pages[i].Item.GetComponent<T>();
            if (page != null)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
	/// 지정된 탭 인덱스의 탭으로 전환합니다.
	/// </summary>
	/// <param name="tabIdx">탭 인덱스</param>
	/// <param name="parameter">선택되는 탭에 넘겨지는 파라미터</param>
	public void SelectTab(int tabIdx, object parameter = null)
    {
        // OnPageShowDone fires only on a real switch; selecting the tab that is already current
        // does nothing, and its new parameter is dropped.
        var tabChanged = SelectTabInternal(tabIdx, parameter);
        if (tabChanged && _pages[_currentTabIndex].Item != null)
            _pages[_currentTabIndex].Item.OnPageShowDone();
    }

	/// <summary>
	/// 지정된 탭 타입의 탭으로 전환합니다.
	/// </summary>
	public T SelectTab<T>(object parameter = null) where T : Component
    {
        var tabIdx = GetTabIndex<T>();
        if (tabIdx != -1)
        {
            SelectTab(tabIdx, parameter);
            return _pages[tabIdx].Item.GetComponent<T>();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The new page is loaded before the old one is hidden, and _currentTabIndex is updated only
    /// after OnPageShow, so page hooks still see the previous index through CurrentTabIndex.
    /// </summary>
    private bool SelectTabInternal(int tabIdx, object parameter = null)
    {
        if (_currentTabIndex == tabIdx)
            return false;

        var newPage = _pages[tabIdx];
        if (!newPage.Inited)
        {
            newPage.Inited = true;
            if (newPage.Item != null)
                newPage.Item.OnPageLoad();
        }

        if (_currentTabIndex >= 0)
        {
            var oldPage = _pages[_currentTabIndex];
            if (oldPage.Item != null)
            {
                oldPage.Item.OnPageHide(false);
                oldPage.Item.gameObject.SetActive(false);
            }

            SetTabButtonStyle(_currentTabIndex, false);
        }

        if (newPage.Item != null)
        {
            newPage.Item.gameObject.SetActive(true);
            newPage.Item.OnPageShow(parameter);
        }

        SetTabButtonStyle(tabIdx, true);

        _currentTabIndex = tabIdx;
        _currentTabParameter = parameter;

        if (TabChanged != null)
        {
            TabChanged(_currentTabIndex);
        }

        return true;
    }

    /// <summary>
    /// TabController에서 설정되어 있는 시점에 호출해주어야 합니다.
	/// 해당 TabController가 들어있는 팝업이나 페이지가 보여질 때 호출해줍니다.
    /// </summary>
    public void NotifyShow()
    {
        // The first show selects index 0 without OnPageShowDone, which NotifyShowDone is expected
        // to supply; later shows re-run OnPageShow on the current page with its last parameter.
        if (_pages.Count > 0 && _currentTabIndex == -1)
        {
            SelectTabInternal(0);
        }
        else if (_currentTabIndex >= 0)
        {
            var curPage = _pages[_currentTabIndex];
            if (curPage.Item != null)
                curPage.Item.OnPageShow(_currentTabParameter);
        }
    }

    public void NotifyShowDone()
    {
        if (_currentTabIndex >= 0)
        {
            var curPage = _pages[_currentTabIndex];
            if (curPage.Item != null)
                curPage.Item.OnPageShowDone();
        }
    }

    /// <summary>
    /// TabController에서 설정되어 있는 시점에 호출해주어야 합니다.
    /// 해당 TabController가 들어있는 팝업이나 페이지가 사라질 때 호출해줍니다.
    /// </summary>
    /// <param name="onDestroy">페이지나 팝업이 완전히 제거될 때는 true, ClosedPopupsChanged에 의해 안 보이게 될 때는 false.</param>
    public void NotifyHide(bool onDestroy)
    {
        // Only notifies the page: it stays active and selected, so the next NotifyShow re-shows
        // the same tab.
        if (_currentTabIndex >= 0)
        {
            var curPage = _pages[_currentTabIndex];
            if (curPage.Item != null)
                curPage.Item.OnPageHide(onDestroy);
        }
    }

    /// <summary>
    /// 현재 선택된 탭 페이지를 갱신한다.
    /// </summary>
    public void RefreshCurrentPage()
    {
        // Refreshes by running a hide and show pair with the stored parameter while the page
        // object stays active.
        if (_currentTabIndex < 0)
            return;

        var curPage = _pages[_currentTabIndex];
        if (curPage.Item != null)
        {
            curPage.Item.OnPageHide(false);
            curPage.Item.OnPageShow(_currentTabParameter);
        }
    }

    public void RefreshTabButtonPositions()
    {
        // Packs active buttons into the saved slots in order: with slots at x 0, 100 and 200 and
        // button 1 inactive, button 2 moves to x 100, while inactive buttons keep their positions.
        int tabButonIndex = 0;

        foreach (var tabButton in TabButtons)
        {
            if (tabButton.activeSelf)
            {
                tabButton.transform.SetLocalPositionX(_tabButtonLocalXs[tabButonIndex]);
                tabButton.transform.SetLocalPositionY(_tabButtonLocalYs[tabButonIndex]);
                tabButonIndex++;
            }
        }
    }
}
