/*
 * A virtual scrolling list for a UIPanel: items are registered by id and size and laid end to end
 * along one axis, and only those overlapping the visible range get a GameObject from OnShowItem,
 * which goes back through OnHideItem when they leave. Press and drag input, received directly or
 * from a child UIDragForwarder, moves a view offset. Overshoot past either end is kept as a spring
 * that eases back each frame, and a release can leave a decaying momentum. Edits and scrolling
 * mostly just mark the view dirty, and Update rebuilds the visible set and repositions objects.
 * The scroll bar mirrors the offset and can also drive it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using Holoville.HOTween;
using UnityEngine;

public class UIScrollVirtualView : MonoBehaviour, IDragForwardTarget
{
    /// <summary>
    /// Index mirrors the item's place in _items, and Pos is the sum of the sizes of all earlier
    /// items. Go stays null while the item is not shown.
    /// </summary>
    private class Item
    {
        public int Id;
        public int Index;
        public float Pos;
        public float Size;
        public GameObject Go;
    }

    public bool IsDragable = true;
    public bool EnableScrollBarAlphaTweening = true;
    public Movement ScrollMovement;
    public UIScrollBar ScrollBar;

    /// <summary>
    /// Both callbacks are invoked without null checks, so they must be assigned before any item can
    /// become visible.
    /// </summary>
    public Func<int, GameObject> OnShowItem;
    public Action<int, GameObject> OnHideItem;

    /// <summary>
    /// Layout order and lookup by id share the same Item instances, so updating an item through
    /// either one is seen by both.
    /// </summary>
    private readonly List<Item> _items = new List<Item>();
    private readonly Dictionary<int, Item> _itemMap = new Dictionary<int, Item>();
    private UIPanel _panel;

    /// <summary>
    /// Scroll keeps this within 0..ContentSize-ViewSize. Any overshoot lives in _spring, negative
    /// before the start and positive past the end.
    /// </summary>
    private float _viewOffset;
    private float? _spring;
    private float? _momentum;
    private float _momentumLastTime;
    private bool _pressed;

    private bool _viewDirty;

    private int _viewItemMinId;
    private int _viewItemMaxId;
    /// <summary>
    /// Holds the ids shown now. The working set is scratch space, swapped in on every rebuild
    /// instead of reallocating.
    /// </summary>
    private HashSet<int> _viewItemIds = new HashSet<int>();
    private HashSet<int> _workingViewItemIds = new HashSet<int>();
    private Tweener _scrollBarAlphaTweener;

    void IDragForwardTarget.OnPressForwarded(UIDragForwarder sender, bool pressed)
    {
        OnPress(pressed);
    }

    void IDragForwardTarget.OnDragForwarded(UIDragForwarder sender, Vector2 drag)
    {
        OnDrag(drag);
    }

    private UIPanel Panel
    {
        get { return _panel ?? (_panel = GetComponent<UIPanel>()); }
    }

    public float ViewOffset
    {
        get { return _viewOffset; }
        // For example, with content 1000 and view 300 the maximum is 700, so setting 900 stores
        // 700. Positions update at once, and the visible set catches up on the next TryUpdateView.
        set
        {
            var max = Mathf.Max(ContentSize - ViewSize, 0);
            _viewOffset = Mathf.Clamp(value, 0, max);
            UpdateViewPositions();
            _viewDirty = true;
        }
    }

    public float ViewSize
    {
        // baseClipRegion z and w are the clip width and height.
        get { return IsHorizontal ? Panel.baseClipRegion.z : Panel.baseClipRegion.w; }
    }

    public int ViewItemMinId
    {
        get { return _viewItemMinId; }
    }

    public int ViewItemMaxId
    {
        get { return _viewItemMaxId; }
    }

    public float ContentSize
    {
        get
        {
            // Positions are contiguous, so the end of the last item is the total length; an empty
            // list gives 0.
            if (_items.Count == 0)
                return 0;
            var last = _items.Last();
            return last.Pos + last.Size;
        }
    }

    public bool IsHorizontal
    {
        get { return ScrollMovement == Movement.Horizontal; }
    }

    public bool IsVertical
    {
        get { return ScrollMovement == Movement.Vertical; }
    }

    public bool ContainsId(int id)
    {
        return _itemMap.ContainsKey(id);
    }

    protected void Awake()
    {
        if (EnableScrollBarAlphaTweening && ScrollBar != null)
            ScrollBar.alpha = 0;
    }

    protected void Start()
    {
        // Routes the child's press and drag events through the interface methods into OnPress and
        // OnDrag.
        var forwarder = GetComponentInChildren<UIDragForwarder>();
        if (forwarder != null)
            forwarder.Target = this;
    }

    protected void Update()
    {
        UpdateScroll();
        TryUpdateView();
    }

    private void UpdateScroll()
    {
        if (!_pressed)
        {
            // After release, momentum loses 20% each frame and is applied through Scroll, so 10
            // becomes 8, then 6.4, and so on. Below 0.01 it is dropped.
            if (_momentum != null)
            {
                var momentum = _momentum.Value;
                momentum = Mathf.Lerp(momentum, 0, 0.2f);
                Scroll(momentum);
                if (Mathf.Abs(momentum) < 0.01f)
                    _momentum = null;
                else
                    _momentum = momentum;
            }

            // The spring also eases 20% per frame toward 0, which slides an overshoot back to the
            // edge. It only changes positions, not which items are visible.
            if (_spring != null)
            {
                var spring = _spring.Value;
                spring = Mathf.Lerp(spring, 0, 0.2f);
                if (Mathf.Abs(spring) < 0.01f)
                    _spring = null;
                else
                    _spring = spring;
                UpdateViewPositions();
            }
        }
        else
        {
            // While the finger is down the spring is held, and momentum fades by a time-based
            // fraction so a long hold loses it.
            if (_momentum != null)
                _momentum = Mathf.Lerp(_momentum ?? 0, 0, RealTime.deltaTime * 3);
        }
    }

    /// <summary>
    /// Public so callers can apply edits immediately instead of waiting for the next Update.
    /// </summary>
    public void TryUpdateView()
    {
        if (_viewDirty == false)
            return;
        _viewDirty = false;

        UpdateViewItems();
        UpdateViewPositions();
    }

    private void UpdateViewItems()
    {
        // The visible range is [offset, offset + ViewSize). Starting from the first overlapping
        // item, the loop walks forward until an item begins at or after the view end, requesting
        // objects only for newly visible items.
        var viewMinPos = _viewOffset;
        var viewMaxPos = _viewOffset + ViewSize;

        _workingViewItemIds.Clear();
        var firstItemId = FindFirstViewItemId(viewMinPos, viewMaxPos, _viewItemMinId);
        if (firstItemId != null)
        {
            var firstItem = _itemMap[firstItemId.Value];
            // _viewItemMinId records the first visible item's id, which seeds the next search.
            // _viewItemMaxId is the largest id seen, not the last one, because ids need not follow
            // layout order.
            _viewItemMinId = _viewItemMaxId = (int)firstItemId;
            for (int i = firstItem.Index, iCount = _items.Count(); i < iCount; i++)
            {
                var item = _items[i];
                if (item.Pos >= viewMaxPos)
                    break;
                _workingViewItemIds.Add(item.Id);
                _viewItemMaxId = Math.Max(_viewItemMaxId, item.Id);
                if (item.Go == null)
                    PrepareViewItem(item);
            }
        }
        else
        {
            _viewItemMinId = _viewItemMaxId = 0;
        }

        // After this, _viewItemIds holds only ids that left the view. The swap then makes the new
        // set current.
        _viewItemIds.ExceptWith(_workingViewItemIds);
        foreach (var id in _viewItemIds)
        {
            var item = _itemMap[id];
            if (item.Go != null)
            {
                OnHideItem(item.Id, item.Go);
                item.Go = null;
            }
        }

        var swap = _workingViewItemIds;
        _workingViewItemIds = _viewItemIds;
        _viewItemIds = swap;
    }

    /// <summary>
    /// The previous first item serves as a hint. If it ends at or before viewMin, the scan moves
    /// forward to the first item ending after viewMin. For example, with items of size 100 and the
    /// view moved from 0 to 250, item 0 ends at 100, so the scan returns the item spanning
    /// 200..300. Otherwise it scans backward, keeping the earliest overlapping item, and stops at
    /// one wholly before the view. An unknown hint falls back to a full scan.
    /// </summary>
    private int? FindFirstViewItemId(float viewMin, float viewMax, int lastFirstItemId)
    {
        float itemMax;
        Item lastFirstItem;
        if (_itemMap.TryGetValue(lastFirstItemId, out lastFirstItem))
        {
            itemMax = lastFirstItem.Pos + lastFirstItem.Size;
            if (itemMax <= viewMin)
            {
                // look front
                for (int i = lastFirstItem.Index + 1, iCount = _items.Count(); i < iCount; i++)
                {
                    var item = _items[i];
                    itemMax = item.Pos + item.Size;
                    if (itemMax > viewMin)
                        return item.Id;
                }
            }
            else
            {
                // look backward
                int? maxId = null;
                for (int i = lastFirstItem.Index; i >= 0; i--)
                {
                    var item = _items[i];
                    if (item.Pos + item.Size <= viewMin)
                    {
                        break;
                    }
                    if (item.Pos < viewMax)
                        maxId = item.Id;
                }
                return maxId;
            }
        }
        else
        {
            // don't care count but id, Use foreach
            foreach (var item in _items)
            {
                if (item.Pos < viewMax && item.Pos + item.Size > viewMin)
                    return item.Id;
            }
        }
        return null;
    }

    /// <summary>
    /// On the scroll axis the object is placed relative to the panel centre, so an item whose Pos
    /// equals the offset lands on the leading clip edge. On the other axis, widgets pivoted on an
    /// edge are moved by half the clip size to that edge, while centred pivots stay at 0. The
    /// spring is not included here; UpdateViewPositions adds it.
    /// </summary>
    private void PrepareViewItem(Item item)
    {
        var go = OnShowItem(item.Id);
        item.Go = go;

        if (IsHorizontal)
        {
            float offsetY = 0;
            var widget = go.GetComponent<UIWidget>();
            if (widget != null)
            {
                switch (widget.pivot)
                {
                    case UIWidget.Pivot.TopLeft:
                    case UIWidget.Pivot.Top:
                    case UIWidget.Pivot.TopRight:
                        offsetY = Panel.baseClipRegion.w * 0.5f;
                        break;
                    case UIWidget.Pivot.BottomLeft:
                    case UIWidget.Pivot.Bottom:
                    case UIWidget.Pivot.BottomRight:
                        offsetY = -Panel.baseClipRegion.w * 0.5f;
                        break;
                }
            }
            item.Go.transform.localPosition = new Vector3(
                item.Pos - ViewSize * 0.5f - _viewOffset, offsetY, 0);
        }
        else
        {
            float offsetX = 0;
            var widget = go.GetComponent<UIWidget>();
            if (widget != null)
            {
                switch (widget.pivot)
                {
                    case UIWidget.Pivot.TopLeft:
                    case UIWidget.Pivot.Left:
                    case UIWidget.Pivot.BottomLeft:
                        offsetX = -Panel.baseClipRegion.z * 0.5f;
                        break;
                    case UIWidget.Pivot.TopRight:
                    case UIWidget.Pivot.Right:
                    case UIWidget.Pivot.BottomRight:
                        offsetX = Panel.baseClipRegion.z * 0.5f;
                        break;
                }
            }
            // Vertical content grows downward, so a larger Pos gives a lower y, and a larger
            // offset lifts everything up.
            item.Go.transform.localPosition = new Vector3(
                offsetX, ViewSize * 0.5f - item.Pos + _viewOffset, 0);
        }
    }

    protected void OnPress(bool pressed)
    {
        // The bar fades in when pressed and tweens back to 0 on release, and only when the pressed
        // state actually changes. The running tween is killed first so two tweens never act on
        // alpha at once.
        if (EnableScrollBarAlphaTweening && ScrollBar != null && _pressed != pressed)
        {
            if (_scrollBarAlphaTweener != null)
                _scrollBarAlphaTweener.Kill();
            
            if (pressed)
            {
                _scrollBarAlphaTweener = ScrollBar.TweenTo("alpha", 1, 0.2f);
            }
            else
            {
                _scrollBarAlphaTweener = ScrollBar.TweenTo("alpha", 0, 0.2f, false, 0.5f);
            }
        }

        // A press stops all motion. On release, momentum survives only if the last drag was under
        // 0.2 seconds ago, so pausing before lifting gives no fling.
        if (pressed)
        {
            _momentum = null;
            _spring = null;
        }
        else if (RealTime.time - _momentumLastTime > 0.2f)
        {
            _momentum = null;
        }

        _pressed = pressed;
    }

    protected void OnDrag(Vector2 delta)
    {
        if (!IsDragable)
            return;

        // Dragging left or up increases the offset.
        var scroll = IsHorizontal ? -delta.x : delta.y;
        Scroll(scroll);

        // This equals m + 0.67 × 3.5 × scroll, so from rest a 10-unit drag leaves momentum 23.45.
        _momentum = Mathf.Lerp(_momentum ?? 0, (_momentum ?? 0) + scroll * 3.5f, 0.67f);
        _momentumLastTime = RealTime.time;
    }

    /// <summary>
    /// Appends at the end of the content; other items are untouched. A duplicate id throws.
    /// </summary>
    public void AddItem(int id, float size)
    {
        if (_itemMap.ContainsKey(id))
            throw new ArgumentException("Duplicated ID:" + id);
        var item = new Item { Id = id, Index = _items.Count(), Pos = ContentSize, Size = size };
        _items.Add(item);
        _itemMap[id] = item;

        _viewDirty = true;
    }

    public void InsertItem(int insertPosId, int id, float size)
    {
        Item insertPos;
        if (!_itemMap.TryGetValue(insertPosId, out insertPos))
            throw new ArgumentException("No Item");
        if (_itemMap.ContainsKey(id))
            throw new ArgumentException("Duplicated ID");

        // The new item takes insertPosId's place and pushes that item and all later ones along by
        // size. For example, with A at 0 (size 100) and B at 100, inserting a 30-unit item before
        // B moves B to 130. The offset is not adjusted.
        var item = new Item { Id = id, Index = insertPos.Index, Pos = insertPos.Pos, Size = size };
        _items.Insert(insertPos.Index, item);
        _itemMap[id] = item;

        var pos = item.Pos + size;
        for (int i = insertPos.Index + 1, iCount = _items.Count; i < iCount; i++)
        {
            var next = _items[i];
            next.Index = i;
            next.Pos = pos;
            pos += next.Size;
        }

        _viewDirty = true;
    }

    public void RemoveItem(int id)
    {
        Item item;
        if (!_itemMap.TryGetValue(id, out item))
            throw new ArgumentException("No Item");

        var index = item.Index;
        _items.RemoveAt(index);
        _itemMap.Remove(id);
        // The object is handed back at once and its id leaves the shown set, so UpdateViewItems
        // never looks up the removed id.
        if (item.Go != null)
        {
            OnHideItem(item.Id, item.Go);
        }
        _viewItemIds.Remove(id);

        var pos = item.Pos;
        for (int i = index, iCount = _items.Count; i < iCount; i++)
        {
            var next = _items[i];
            next.Index = i;
            next.Pos = pos;
            pos += next.Size;
        }

        // If the removed item lay wholly before the view, the offset drops by its size so the
        // visible content stays put. For example, offset 500 and an item spanning 100..200 give
        // offset 400. Otherwise Scroll(0) re-clamps against the new, shorter content.
        if (item.Pos + item.Size < _viewOffset)
        {
            _viewOffset = Mathf.Max(0, _viewOffset - item.Size);
        }
        else
        {
            Scroll(0);
        }
    }

    /// <summary>
    /// Unseen ids are appended in enumeration order with addItemSize. Existing ids keep their place
    /// and size, and repeated ids are added once. The keys are copied to an array because
    /// RemoveItem changes _itemMap.
    /// </summary>
    public void SyncItems(IEnumerable<int> ids, float addItemSize)
    {
        var idSet = new HashSet<int>();
        foreach (var i in ids)
        {
            idSet.Add(i);
            if (!_itemMap.ContainsKey(i))
                AddItem(i, addItemSize);
        }

        var removeItemIds = _itemMap.Keys.Where(key => !idSet.Contains(key)).ToArray();
        foreach (var i in removeItemIds)
        {
            RemoveItem(i);
        }
    }

    /// <summary>
    /// A positive size replaces the old one and reflows later positions; the default -1 keeps it. A
    /// shown item's object is handed back and a fresh one is requested. Unknown ids are ignored.
    /// </summary>
    public void RefreshItem(int id, int size = -1)
    {
        Item item;
        if (!_itemMap.TryGetValue(id, out item))
            return;
        if (size > 0)
        {
            item.Size = size;
            for (int i = item.Index + 1, iCount = _items.Count; i < iCount; i++)
                _items[i].Pos = _items[i - 1].Pos + _items[i - 1].Size;
            _viewDirty = true;
        }

        if (item.Go == null)
            return;

        OnHideItem(id, item.Go);
        PrepareViewItem(item);
    }

    public void Clear()
    {
        // Every shown object is returned before the lists are dropped, so none is left without an
        // OnHideItem call.
        foreach (var item in _items)
        {
            if (item.Go != null)
                OnHideItem(item.Id, item.Go);
        }
        _items.Clear();
        _itemMap.Clear();
        _viewItemIds.Clear();
        _workingViewItemIds.Clear();

        _viewOffset = 0;
        _spring = null;
        _momentum = null;
        _pressed = false;

        _viewDirty = false;
        _viewItemMinId = 0;
        _viewItemMaxId = 0;
    }

    public float GetItemPos(int id)
    {
        Item item;
        // An unknown id gives 0, the same as the first item's position.
        return _itemMap.TryGetValue(id, out item) ? item.Pos : 0;
    }

    public GameObject GetItemGameObject(int id)
    {
        Item item;
        return _itemMap.TryGetValue(id, out item) ? item.Go : null;
    }

    /// <summary>
    /// Content shorter than the view leaves the offset at 0. Otherwise the item's start becomes the
    /// view start, capped at the end, so with content 1000 and view 300 an item at 900 gives 700.
    /// An unknown id also leaves 0.
    /// </summary>
    public void SetViewPositionToItem(int id)
    {
        _spring = null;
        _viewOffset = 0;

        if (ContentSize < ViewSize)
            return;

        Item item;
        if (_itemMap.TryGetValue(id, out item))
        {
            _viewOffset = Mathf.Min(GetItemPos(id), ContentSize - ViewSize);
        }

        _viewDirty = true;
    }

    private void UpdateViewPositions()
    {
        foreach (var id in _viewItemIds)
        {
            var item = _itemMap[id];
            if (item.Go == null)
                continue;
            var localPos = item.Go.transform.localPosition;
            if (IsHorizontal)
            {
                // The spring is applied at half strength, so a 40-unit overshoot shifts items by
                // 20.
                localPos.x = item.Pos - ViewSize * 0.5f - _viewOffset - (_spring ?? 0) * 0.5f;
            }
            else
            {
                localPos.y = ViewSize * 0.5f - item.Pos + _viewOffset + (_spring ?? 0) * 0.5f;
            }
            item.Go.transform.localPosition = localPos;
        }

        if (ScrollBar != null)
        {
            // update scroll bar
            var max = Mathf.Max(ContentSize - ViewSize, 0);
            // The value runs 0..1, and the small addend keeps it finite when the content fits the
            // view. The bar is never sized below 22% of the track.
            ScrollBar.value = _viewOffset / (max + 0.001f); // avoid 0/0
            ScrollBar.barSize = Math.Max(ViewSize / ContentSize, 0.22f);
        }
    }

    /// <summary>
    /// Works on the effective offset (clamped offset plus spring), so dragging past an end grows
    /// the spring and dragging back consumes it first. For example, with max 700 at offset 700, a
    /// delta of 50 gives spring 50, then -30 leaves spring 20.
    /// </summary>
    public void Scroll(float delta)
    {
        var max = Mathf.Max(ContentSize - ViewSize, 0);
        var oldViewOffset = (_spring ?? 0) + _viewOffset;
        var newViewOffset = oldViewOffset + delta;
        if (newViewOffset < 0)
        {
            _spring = newViewOffset;
            _viewOffset = 0;
        }
        else if (newViewOffset > max)
        {
            _spring = newViewOffset - max;
            _viewOffset = max;
        }
        else
        {
            _spring = null;
            _viewOffset = newViewOffset;
        }

        _viewDirty = true;
    }

    public void OnScrollBarValueChanged()
    {
        // The bar is ignored while pressed, so during a drag only the drag moves the view.
        if (_pressed) return;

        var max = Mathf.Max(ContentSize - ViewSize, 0);
        var oldViewOffset = (_spring ?? 0) + _viewOffset;
        var newValue = Mathf.Clamp(ScrollBar.value, 0, 1);
        // Converts the bar value to a target offset and scrolls by the difference. With max 700, a
        // value of 0.5 targets 350 and clears any spring.
        var newViewOffset = max * newValue;
        var delta = newViewOffset - oldViewOffset;
        Scroll(delta);
    }

    public enum Movement
    {
        Horizontal,
        Vertical
    }
}
