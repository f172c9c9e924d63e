/*
 * Shows the user's soul stones whose count is above zero in a virtual scroll view, four slots per
 * row. ShowItems sorts them into _itemList by the drop-down criterion, which can be preceded by an
 * optional SortComparison and by ItemSort use checks, and then adds one row entry per four stones.
 * The scroll view then calls OnShowItem and OnHideItem to take rows from or return them to
 * _itemCache, and to keep _itemMap, which maps the item ids in shown rows to their slot accessors.
 * RefreshItemSlot fills a slot, asking the bound StoneShown callback for the glow, overlay,
 * craft-target tag and bottom text, and Update pulses their alpha each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using GameCommon.Data;
using GameCommon.Model;
using Core.Utility;
using UnityEngine;

public class SoulStoneInventory : MonoBehaviour
{
    /// <summary>
    /// Bits are combined by the StoneShown callback and tested one by one, so Glow|IsOverlay (0x05)
    /// turns on both the glow and the overlay.
    /// </summary>
    [Flags]
    public enum StoneShowFlags
    {
        None = 0,
        Glow = 0x01,
        CraftTarget = 0x02,
        IsOverlay = 0x04
    }

    /// <summary>
    /// RefreshItemSlotWithItemShown calls this for each slot, passing None and empty strings that
    /// the callee may change by ref; a non-empty bottomNumber shows the bottom label.
    /// </summary>
    public delegate void StoneShowDelegate(int itemId, ref StoneShowFlags flags, ref string specialMessage,
        ref string bottomNumber);

    /// <summary>
    /// The row count, the mapping from row to list index, and the slot x positions all derive from
    /// this value.
    /// </summary>
    private const int ColsInRow = 4;

    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    public SortDropDown SortDropDown;
    private int _cursorItemId;

    /// <summary>
    /// Rows handed back by OnHideItem; OnShowItem reuses them last-in first-out before it creates
    /// any new row.
    /// </summary>
    private readonly List<GameObject> _itemCache = new List<GameObject>();
    /// <summary>
    /// Filled by OnShowItem and emptied per row by OnHideItem, so it holds only shown slots;
    /// RefreshItem, RefreshItemAll and the alpha loops touch only these.
    /// </summary>
    private readonly Dictionary<int, SoulStoneInventorySlotAccessor> _itemMap =
        new Dictionary<int, SoulStoneInventorySlotAccessor>();
    /// <summary>
    /// Holds the sorted stones with Count above zero; index i sits in row i / 4, column i % 4.
    /// </summary>
    private List<KeyValuePair<int, UserSoulStone>> _itemList = new List<KeyValuePair<int, UserSoulStone>>();

    private BlinkTimer _blinkTimer = new BlinkTimer(1.0f);
    private BlinkTimer _blinkTimerForNew = new BlinkTimer(0.66f);

    private bool _isSortInfoVisible;
    private bool _sortItemIsUse;

    private bool _isLongPressEnabled = true;

    // 비활성화 상태에서 클릭을 유지해야 하는 아이템 id
    // SetClickEnable(false, itemId)을 사용해 활성화할 수 있다
    private bool _isClickEnable = true;
    private int _clickTargetItemId = -1;

    public System.Action<int> StoneClicked;
    public Data.SoulStoneSort.Criteria Sort { get; private set; }
    /// <summary>
    /// A new id redraws both the old and the new slot if they are shown; assigning the same id does
    /// nothing.
    /// </summary>
    public int Cursor {
        get { return _cursorItemId; }
        set {
            if (_cursorItemId == value) return;

            var oldId = _cursorItemId;
            _cursorItemId = value;
            RefreshItem(oldId);
            RefreshItem(_cursorItemId);
        }
    }

    public bool IsSortInfoVisible {
        get { return _isSortInfoVisible; }
        set {
            // Only the change from visible to hidden restores full alpha on the sort-related
            // widgets.
            if(_isSortInfoVisible != value && !value)
                ResetItemSortInfo();

            _isSortInfoVisible = value;
        }
    }

    public StoneShowDelegate StoneShown;
    /// <summary>
    /// Optional first ordering by item id; equal results fall back to the drop-down criterion.
    /// </summary>
    public System.Comparison<int> SortComparison;

    protected void Awake()
    {
        Sort = Data.SoulStoneSort.Criteria.Count;
        // Scroll callbacks must be wired before Start or OnEnable call ShowItems, because
        // rebuilding rows invokes them.
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
        SortDropDown.ValueChanged = OnSortDropDownValueChanged;
    }

    protected void Start()
    {
        ShowItems();
    }

    protected void OnEnable()
    {
        // 코루틴 중단으로 인하여 인벤토리에 변경이 있을 경우 쓰는 이벤트
        // (예를 들어 소환탭에서 드래그로 비움 -> 소환 도중 드래그로 채움)
        // 소환탭이 아닌 경우에는 해당 이벤트가 호출되지 않아 정상동작을 보장한다
        G.EventSystem.RegisterListener<UserSoulStoneChangeEvent>(ShowItems);

        // Rebuilds on re-enable once user data and game rule data exist, so the counts are
        // current.
        if(G.Uc != null && GameCommon.Data.GameRule.Data != null)
            ShowItems();
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    public void SetLongPressEnable(bool value)
    {
        _isLongPressEnabled = value;
    }

    /// <summary>
    /// 아이템 슬릇 클릭 활성화/비활성화
    /// isEnabled이 false일 때 클릭을 허용할 아이템을 지정할 수 있음
    /// 재료 인벤토리 토글 스토리텔링에 사용
    /// </summary>
    public void SetClickEnable(bool value, int clickableItemIdWhenDisabled = -1)
    {
        _isClickEnable = value;
        _clickTargetItemId = clickableItemIdWhenDisabled;
    }

    /// <summary>
    /// 인벤토리 드래그 스크롤 활성화/비활성화
    /// </summary>
    public void SetDragable(bool value)
    {
        Slots.IsDragable = value;
    }

    public void Bind(System.Action<int> itemClicked, StoneShowDelegate stoneShown, bool removeVisible, bool sortItemIsUse)
    {
        StoneClicked = itemClicked;
        StoneShown = stoneShown;
        // Assigning 0 also redraws the previous cursor slot.
        Cursor = 0;
        SortComparison = null;
        _sortItemIsUse = sortItemIsUse;

        // Redraws only the slots in _itemMap; rows shown later pick up the new callbacks through
        // OnShowItem.
        RefreshItemAll();
    }

    public void OnCharacterChange(int id)
    {
        RefreshItemAll();
    }

    protected void Update()
    {
        UpdateItemAlpha();
        if(IsSortInfoVisible)
            UpdateItemSortInfo();
    }

    /// <summary>
    /// The bottom alpha is PingPong(t, 1.7) * 1.4, capped at 1.5, minus 0.5, so it runs from -0.5
    /// to 1.0 and holds at 1.0 while PingPong is above about 1.07; for example, PingPong 0.5 gives
    /// 0.7 - 0.5 = 0.2.
    /// </summary>
    public void UpdateItemAlpha()
    {
        // BottomNumber, Overlay.Bottom
        var alpha = Mathf.Min(Mathf.PingPong(RealTime.time, 1.7f) * 1.4f, 1.5f) - 0.5f;
        foreach(var accessor in _itemMap.Values)
        {
            if(accessor.BottomNumber.gameObject.activeSelf)
                accessor.BottomNumber.alpha = alpha;

            if(accessor.OverlayBottom.gameObject.activeSelf)
                accessor.OverlayBottom.alpha = alpha;
        }

        // Glow
        _blinkTimer.Update(RealTime.deltaTime);
        _blinkTimerForNew.Update(RealTime.deltaTime);
        // Blink locations below 0.2 clamp to 0; for example, Location 0.6 gives 0.75 - 0.25 = 0.5.
        var glowAlpha = Mathf.Max(_blinkTimer.Location * 1.25f - 0.25f, 0);
        foreach(var accessor in _itemMap.Values)
        {
            if(accessor.Glow.gameObject.activeSelf)
            {
                // Sets every UIWidget under the glow, nested ones included.
                foreach(var picture in accessor.Glow.GetComponentsInChildren<UIWidget>())
                    picture.alpha = glowAlpha;
            }
        }
    }

    public void UpdateItemSortInfo()
    {
    }

    public void ShowItems()
    {
        // Nothing is built before user data exists.
        if(G.Uc == null) return;

        // The offset is saved so clearing and refilling the rows does not move the view.
        var viewOffset = Slots.ViewOffset;
        _itemList = G.Uc.SoulStones.Where(s => s.Value.Count > 0)
            .ToList();

        if(_sortItemIsUse)
        {
            // CheckParameter may decide the order outright by returning false with flag; otherwise
            // Compare_Base_Use decides, and the regular comparison breaks ties.
            _itemList.Sort((x, y) =>
            {
                int flag;
                if(!Data.ItemSort.CheckParameter(x.Key, y.Key, out flag))
                    return flag;

                flag = Data.ItemSort.Compare_Base_Use(x.Key, y.Key);
                if(flag != 0)
                    return flag;

                return GetItemSortComparison()(x, y);
            });
        }
        else
        {
            _itemList.Sort(GetItemSortComparison());
        }

        Slots.Clear();
        // This is ceiling division: 9 stones give (9 + 3) / 4 = 3 rows, with one slot filled in
        // the last. Row size 104 matches the slot spacing in OnShowItem.
        for(var i = 0; i < (_itemList.Count + ColsInRow - 1) / ColsInRow; i++)
            Slots.AddItem(i, 104);

        Slots.ViewOffset = viewOffset;
        Slots.TryUpdateView();
    }

    private System.Comparison<KeyValuePair<int, UserSoulStone>> GetItemSortComparison()
    {
        // The drop-down value is cast to the criterion, and the Sort property is not read here.
        var defaultComparison = Data.SoulStoneSort.GetComparison((SoulStoneSort.Criteria)SortDropDown.Value);

        if(SortComparison != null)
        {
            return (x, y) =>
            {
                var comparison = SortComparison(x.Key, y.Key);
                return comparison != 0 ? comparison : defaultComparison(x.Key, y.Key);
            };
        }

        return (x, y) => { return defaultComparison(x.Key, y.Key); };
    }

    public GameObject GetItemShown(int itemId)
    {
        SoulStoneInventorySlotAccessor accessor;
        // Returns null when the stone's row is not currently shown.
        return _itemMap.TryGetValue(itemId, out accessor) ? accessor.gameObject : null;
    }

    public void SetViewPositionToItem(int itemId)
    {
        var index = _itemList.FindIndex(x => x.Key == itemId);
        // 아이템 없음
        if(index < 0)
            return;
        // Aims one line above the stone's line; index 9 gives 9 / 4 - 1 = 1, and any index below 4
        // gives -1.
        var lineIndex = index / ColsInRow - 1;
        Slots.SetViewPositionToItem(lineIndex);
        Slots.TryUpdateView();
    }

    public int GetItemIdBySortedIndex(int sortedIndex)
    {
        // sortedIndex must be below the count from the last ShowItems, or the list indexer throws.
        return _itemList[sortedIndex].Key;
    }

    public void RefreshItem(int itemId)
    {
        SoulStoneInventorySlotAccessor accessor;
        if(_itemMap.TryGetValue(itemId, out accessor))
            RefreshItemSlot(accessor, itemId);
    }

    public void RefreshItemAll()
    {
        foreach(var pair in _itemMap)
            RefreshItemSlot(pair.Value, pair.Key);
    }

    private void RefreshItemSlot(SoulStoneInventorySlotAccessor accessor, int itemId)
    {
        var soulStone = G.Uc.GetSoulStone(itemId);
        // Stones missing from user data leave the slot untouched.
        if(soulStone == null)
            return;

        // Without a callback, the glow, overlay, toggle and bottom widgets are cleared instead of
        // set.
        if(StoneShown != null)
        {
            RefreshItemSlotWithItemShown(accessor, itemId);
        }
        else
        {
            InitSlotAccessor(accessor);
        }

        // The item id serves as both the stone id and the inventory id, so slot.InventoryItemId
        // matches the _itemMap key used by OnHideItem and OnItemLongPressed.
        accessor.SoulStoneSlot.Set(itemId, soulStone, itemId);
        // Drops the "/required" text that SoulStoneId wrote and fixes the count at x 53. The count
        // turns red below the required amount, for example 8 of 10.
        accessor.SoulStoneSlot.CountMaxLabel.text = string.Empty;
        Utility.SetLocalPositionX(accessor.SoulStoneSlot.CountLabel.transform, 53);
        accessor.SoulStoneSlot.CountLabel.color = soulStone.Count <
            SoulStone.Table[itemId].Required ? Color.red : Color.white;
        // Handlers are reassigned on each refresh, so reused slots report to this inventory.
        accessor.SoulStoneSlot.Clicked = OnItemClick;
        accessor.SoulStoneSlot.LongPressed = OnItemLongPressed;
    }

    private void RefreshItemSlotWithItemShown(SoulStoneInventorySlotAccessor accessor, int itemId)
    {
        StoneShowFlags flags = StoneShowFlags.None;
        string specialMessage = string.Empty;
        string bottomNumber = string.Empty;

        StoneShown(itemId, ref flags, ref specialMessage, ref bottomNumber);

        accessor.SoulStoneSlot.Alpha = 1.0f;

        // Overlay
        accessor.Overlay.gameObject.SetActive((flags & StoneShowFlags.IsOverlay) != 0);

        // Glow
        accessor.Glow.gameObject.SetActive((flags & StoneShowFlags.Glow) != 0);

        // Bottom Number
        if(!string.IsNullOrEmpty(bottomNumber))
        {
            accessor.BottomNumber.text = bottomNumber;
            accessor.BottomNumber.gameObject.SetActive(true);
        }
        else
        {
            accessor.BottomNumber.gameObject.SetActive(false);
        }

        // State Label
        SetSlotStateTag(accessor, flags);
    }

    // 상태 태그 변경
    // CraftTarget : 소환 대상
    private void SetSlotStateTag(SoulStoneInventorySlotAccessor accessor, StoneShowFlags flags)
    {
        // CraftTarget is the only flag that produces a tag; any other flags clear it.
        if((flags & StoneShowFlags.CraftTarget) != 0)
        {
            var gradientTop = new Color(0.16f, 0.08f, 0.06f, 0.86f);
            var gradientWhite = new Color(1, 1, 1);
            var gradientBottom = new Color(1f, 0.86f, 0.53f);

            SetSlotStateTagInternal(accessor, Core.Utility.Nls.Str("소환 대상"), 90, 0, 0, gradientWhite, gradientBottom, gradientTop, new Color(1f, 0.86f, 0.53f));
        }
        else
        {
            SetSlotStateTagInternal(accessor);
        }
    }

    private void SetSlotStateTagInternal(SoulStoneInventorySlotAccessor accessor, string text = "", int textWidth = 90, float textX = 0, float textY = 0,
        Color gradientTop = new Color(), Color gradientBottom = new Color(), Color outlineColor = new Color(), Color glowColor = new Color())
    {
        // The tag is hidden first and shown again only for non-empty text, so the default call
        // hides it.
        accessor.State.SetActive(false);

        if(!string.IsNullOrEmpty(text))
        {
            accessor.State.SetActive(true);
            accessor.State_Label.SetActive(true);

            Utility.SetLocalPositionXY(accessor.State_Label.transform, textX, textY);
            accessor.State_Label_Front.text = text;
            accessor.State_Label_Back.text = text;

            accessor.State_Label_Front.gradientTop = gradientTop;
            accessor.State_Label_Front.gradientBottom = gradientBottom;
            accessor.State_Label_Front.width = textWidth;
            accessor.State_Label_Back.width = textWidth;
            accessor.State_Label_Front.effectColor = outlineColor;

            accessor.State_Label_Back.effectColor = outlineColor;
            accessor.State_Label_Back.color = outlineColor;

            accessor.State_Label_Glow.color = glowColor;
        }
        else
        {
            accessor.State_Label.SetActive(false);
        }
    }

    private void InitSlotAccessor(SoulStoneInventorySlotAccessor accessor)
    {
        accessor.SoulStoneSlot.Clear();
        accessor.BottomNumber.gameObject.SetActive(false);
        accessor.Toggle.gameObject.SetActive(false);
        accessor.Overlay.gameObject.SetActive(false);
        accessor.OverlayBottom.gameObject.SetActive(false);
        
        accessor.Glow.gameObject.SetActive(false);
    }

    private GameObject OnShowItem(int id)
    {
        GameObject line;
        // Reuses a pooled row, whose four slot children already exist.
        if(_itemCache.Any())
        {
            line = _itemCache.Last();
            line.SetActive(true);
            _itemCache.RemoveAt(_itemCache.Count - 1);
        }
        else
        {
            line = NGUITools.AddChild(Slots.gameObject);
            // 줄의 하위 자식이 항목이 됩니다.
            for(var i = 0; i < ColsInRow; i++)
            {
                var newObj = NGUITools.AddChild(line, SlotTemplate);
                // Columns sit at x = -156, -52, 52 and 156, 104 apart and centred on the row.
                newObj.transform.localPosition = new Vector3(i * 104 - 156, -52, 0);
                newObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                // Drags that start on a slot are forwarded to the scroll view, so swiping over
                // slots still scrolls.
                foreach(var forwarder in newObj.GetComponentsInChildren<UIDragForwarder>(true))
                    forwarder.Target = Slots;
            }
        }

        for(var i = 0; i < ColsInRow; i++)
        {
            var child = line.transform.GetChild(i);
            // Maps the row and column to a list index; row 2, column 1 is index 9.
            var itemId = id * ColsInRow + i;
            if(itemId < _itemList.Count)
            {
                var pair = _itemList[itemId];
                // A zero key activates the slot without refreshing it or adding it to _itemMap.
                if(pair.Key != 0)
                {
                    var key = _itemList[itemId].Key;
                    var accessor = child.GetComponent<SoulStoneInventorySlotAccessor>();
                    RefreshItemSlot(accessor, key);
                    child.gameObject.SetActive(true);
                    _itemMap[key] = accessor;
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
            else
            {
                // Positions past the end of the list, the tail of the last row, are cleared and
                // hidden.
                var accessor = child.GetComponent<SoulStoneInventorySlotAccessor>();
                InitSlotAccessor(accessor);
                child.gameObject.SetActive(itemId < _itemList.Count);
            }
        }

        return line;
    }

    private void OnHideItem(int id, GameObject go)
    {
        for(var i = 0; i < go.transform.childCount; i++)
        {
            var accessor = go.transform.GetChild(i).GetComponent<SoulStoneInventorySlotAccessor>();
            // Uses the id each slot last displayed, which RefreshItemSlot set to its map key.
            var itemId = accessor.SoulStoneSlot.InventoryItemId;
            _itemMap.Remove(itemId);
        }
        go.SetActive(false);
        // The hidden row goes into the pool for the next OnShowItem.
        _itemCache.Add(go);
    }

    private void OnItemClick(SoulStoneSlot slot)
    {
        // While clicks are disabled, only the slot matching _clickTargetItemId passes; the default
        // -1 blocks all of them.
        if(!_isClickEnable && _clickTargetItemId != slot.InventoryItemId) return;
        // Empty slots ignore clicks.
        if(slot.SoulStoneId == 0) return;

        if(StoneClicked != null)
            StoneClicked(slot.InventoryItemId);
    }

    private void OnItemLongPressed(SoulStoneSlot slot)
    {
        if(!_isLongPressEnabled) return;
        if(slot.SoulStoneId == 0) return;

        // The pressed slot's InventoryItemId was written by RefreshItemSlot as the map key for its
        // shown row.
        var accessor = _itemMap[slot.InventoryItemId];
        accessor.SoulStoneSlot.ShowDetailDialog();
    }

    private void OnSortDropDownValueChanged(int criteria)
    {
        // Restores sort-info alpha before the rebuild.
        if(IsSortInfoVisible)
            ResetItemSortInfo();

        AudioController.Play("ButtonDefault");

        ShowItems();
    }

    private void ResetItemSortInfo()
    {
        foreach(var v in _itemMap.Values)
        {
            // Returns the four sort-related widgets to full alpha.
            v.SoulStoneSlot.StarsRoot.alpha = 1.0f;
            v.SoulStoneSlot.ClassImage.alpha = 1.0f;
            v.SoulStoneSlot.CountLabel.alpha = 1.0f;
            v.SoulStoneSlot.CountMaxLabel.alpha = 1.0f;
        }
    }

    private void OnUserDataOrItemChange()
    {
        ShowItems();
    }
}
