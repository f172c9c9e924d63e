/*
 * Shows a card book of characters as a virtual scrolling grid, filtered by the element chosen in
 * the tab bar and by one of three show types. RefreshItems has InitCharacters build three sorted
 * lists (all cards, cards acquired today, owned evolution stages). ShowItems then groups the
 * chosen list by rarity into _slotMap, a row map that the scroll view pulls from through
 * OnShowItem and OnHideItem. Rows are recycled through two caches, one per row kind. Update reads
 * the same _slotMap each frame to blink the "new" markers on the rows that are on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class CardBookDialog : UiDialog
{
    /// <summary>
    /// Number of character slots in one grid row; ShowItems splits each rarity group into rows of
    /// this many.
    /// </summary>
    private const int ColsInRow = 9;
    /// <summary>
    /// Height of a character row and the horizontal spacing between slots.
    /// </summary>
    private const int SlotSize = 100;
    /// <summary>
    /// Height of a rarity header row, shorter than a character row.
    /// </summary>
    private const int CategorySize = 60;

    public TabController BookTabController;
    public UILabel CountLabel;
    public UIButton ShowTypeChangeButton;
    public UILabel ShowTypeChangeButtonLabel;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    public GameObject CategoryTemplate;

    /// <summary>
    /// Hidden character rows waiting for reuse; each keeps its ColsInRow slot children.
    /// </summary>
    private readonly List<GameObject> _itemCache = new List<GameObject>();
    /// <summary>
    /// Hidden header rows waiting for reuse; the header object is child 0 of each.
    /// </summary>
    private readonly List<GameObject> _categoryCache = new List<GameObject>();

    private List<Character> _characters;
    
    private List<Character> _dailyAcquiredCharacters;
    private List<Character> _haveCharacters;
    
    /// <summary>
    /// Key is the row index in the scroll view, numbered from 0 with no gaps. A null value marks a
    /// rarity header. Any other value is a list of at most ColsInRow indices into the list picked
    /// by _showType.
    /// </summary>
    private Dictionary<int, List<int>> _slotMap;
    /// <summary>
    /// Used as a set of character ids found in the user's items; the values are always true.
    /// </summary>
    private Dictionary<int, bool> _inventoryCharacterMap;
    /// <summary>
    /// Header texts keyed by the header's row index in _slotMap.
    /// </summary>
    private Dictionary<int, string> _categoryName;
    private Dictionary<int, string> _categoryCount;

    private CardBookShowType _showType;

    private int _blinkPhase;
    private float _blinkUpdateTime;

    public enum CardBookShowType
    {
        Normal      = 0,
        DailyAcquired       = 1,
        Have        = 2,
    }
    
    private void Awake()
    {
        BookTabController.TabChanged += OnTabChange;

        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
    }

    public override void OnShow(object param)
    {
        BookTabController.NotifyShow();
        RefreshItems(BookTabController.CurrentTabIndex);
    }

    protected void Update()
    {
        // RealTime.deltaTime advances the blink timer per frame.
        _blinkUpdateTime += RealTime.deltaTime;
 
        // The phase flips and the timer restarts about every 0.66 seconds, so the fade below never
        // runs past that span.
        if (_blinkUpdateTime > 0.66f)
        {
            _blinkPhase = 1 - _blinkPhase;
            
            _blinkUpdateTime = 0.0f;
        }

        // Row keys run from 0 to Count-1 with no gaps, so the loop index doubles as the dictionary
        // key.
        for (var i = 0; i < _slotMap.Count; ++i)
        {
            var idx = _slotMap[i];
 
            if (idx is null)
            {
                continue;
            }
            
            // Rows that are not on screen have no object and are skipped.
            var obj = Slots.GetItemGameObject(i);
            
            if (obj == null)
            {
                continue;
            }
                
            var items = obj.GetComponentsInChildren<CardBookSlotAccessor>();
            
            if (items.Length <= 0)
            {
                continue;
            }

            foreach (var p in items)
            {
                if (p.New.gameObject.activeSelf)
                {
                    // Phase 0 fades out and phase 1 fades in. At t = 0.33 the alpha is about 0.56
                    // in phase 0 and 0.44 in phase 1; at 0.66 it reaches about 0.12 or 0.88 before
                    // the flip.
                    p.New.alpha = _blinkPhase == 0 ? 
                        1.0f - _blinkUpdateTime * 1.33f : _blinkUpdateTime * 1.33f;
                }
            }
        }
    }

    private void OnTabChange(int tabIdx)
    {
        RefreshItems(tabIdx);
  
        // Logs the clicked tab button's collider bounds after the grid is rebuilt.
        var colider = BookTabController.TabButtons[tabIdx].GetComponent<BoxCollider>();
        
        G.Logger.InfoFormat("Tab Button {0}\n" +
                            "Box Collider Center {1}, {2}, {3}\n" +
                            "Box Collider Size {4}, {5}, {6}", tabIdx, colider.center.x, colider.center.y, colider.center.z, colider.size.x, colider.size.y, colider.size.z);
    }

    private void RefreshItems(int tabIdx)
    {
        // Tab 0, and any index not listed below, keeps None, which InitCharacters treats as every
        // element.
        var element = CharacterElement.None;
                
        switch (tabIdx)
        {
            case 1:
                element = CharacterElement.Water;
                break;
            
            case 2:  
                element = CharacterElement.Fire;
                break;
            
            case 3:     
                element = CharacterElement.Wind;
                break;
            
            case 4:     
                element = CharacterElement.Earth;
                break;
        }
        
        InitCharacters(element);
        ShowItems();
    }

    private void InitCharacters(CharacterElement element)
    {
        // Only characters with a positive CardId appear in the book.
        _characters = element == CharacterElement.None
            ? Character.Table.Values.Where(c => c.CardId > 0).ToList()
            : Character.Table.Values.Where(c => c.Element == element && c.CardId > 0).ToList();

        // Items whose time falls on the same calendar date as the service clock count as acquired
        // today.
        var dailyAcquiredCharacterIds = G.Uc.Items.Values
            .Where(
                p => p.Character.CardId > 0
                && Core.Utility.Clock.ServiceNow.Date == p.Time.Date)
            .Select(p => p.CharacterId);
        
        // Distinct keeps one entry per character even if several copies were acquired today. The
        // element filter is applied further down.
        _dailyAcquiredCharacters = dailyAcquiredCharacterIds.Distinct().Select(p => Character.Table[p]).ToList();

        var itemCharacterIds = G.Uc.Items.Select(p => p.Value.CharacterId).Distinct();
        
        // Distinct is required because ToDictionary throws on a repeated key.
        _inventoryCharacterMap = itemCharacterIds.ToDictionary(p => p, p => true);

        if (element != CharacterElement.None)
        {
            _dailyAcquiredCharacters = _dailyAcquiredCharacters.Where(c => c.Element == element).ToList();
        }
        
        // Starts from each evolution chain's root, a character with no EvolutionSource.
        _haveCharacters = _characters.Where(p => p.EvolutionSource is null).ToList();
        
        for (var i = 0; i < _haveCharacters.Count; ++i)
        {
            // Walks the chain forward and keeps the last stage found in the inventory. For a chain
            // A→B→C, owning B and C gives C, owning only B gives B, and owning none leaves A.
            for (var target = _haveCharacters[i].EvolutionTarget; target is not null; target = target.EvolutionTarget)
            {
                if (_inventoryCharacterMap.ContainsKey(target.Id))
                {
                    _haveCharacters[i] = target;
                }
            }
        }

        // Higher rarity sorts first; ties sort by ascending CardBookSortIndex.
        Comparison<Character> comparer = (x, y) =>
        {
            if (x.Rarity > y.Rarity) return -1;
            if (x.Rarity < y.Rarity) return 1;

            return x.CardBookSortIndex.CompareTo(y.CardBookSortIndex);
        };
        
        _characters.Sort(comparer);
        _dailyAcquiredCharacters.Sort(comparer);
        _haveCharacters.Sort(comparer);
    }

    private void ShowItems()
    {
        List<Character> characters;
        
        // Empties the scroll view before a new row map is built.
        Slots.Clear();

        switch (_showType)
        {
            case CardBookShowType.Normal:
                characters = _characters;
                break;
            
            case CardBookShowType.DailyAcquired:
                characters = _dailyAcquiredCharacters;
                break;
            
            case CardBookShowType.Have:
                characters = _haveCharacters;
                break;

            default:
                return;
        }
        
        var rarityMap = new Dictionary<int, List<int>>();
        
        _slotMap = new Dictionary<int, List<int>>();
        _categoryName = new Dictionary<int, string>();
        _categoryCount = new Dictionary<int, string>();
        
        var totalCount = 0;
        var totalMaxCount = 0;

        // Groups list indices by rarity; each group keeps the sorted order of the list.
        for (var i = 0; i < characters.Count; ++i)
        {
            var rarity = characters[i].Rarity;
            
            if (!rarityMap.ContainsKey(rarity))
            {
                rarityMap[rarity] = new List<int>();
            }
            
            rarityMap[rarity].Add(i);
        }

        var cnt = 0;
        
        // Each rarity, highest first, gets a header row, then rows of up to ColsInRow characters.
        foreach (var rarity in rarityMap.OrderByDescending(p => p.Key))
        {
            _slotMap.Add(cnt, null);
            _categoryName[cnt] = Core.Utility.Nls.Format("{0} 캐릭터", CharacterRarityString.GetLocaleString(rarity.Key));
            // Header count text reads "shown / total" for this rarity, with "shown" decided by
            // GetShowCondition for the current show type.
            _categoryCount[cnt] = $"{rarity.Value.Count(p => GetShowCondition(characters[p].Id))} / {rarity.Value.Count}";
            ++cnt;

            var i = 0;
            
            foreach (var n in rarity.Value)
            {
                ++totalMaxCount;

                if (GetShowCondition(characters[n].Id))
                {
                    ++totalCount;
                }

                // A new row opens at the first character of a rarity and after every ColsInRow
                // characters. For example, 20 characters of one rarity give a header plus rows of
                // 9, 9 and 2.
                if (i == 0 || i == ColsInRow)
                {
                    _slotMap.Add(cnt++, new List<int>());
                    i = 0;
                }

                // With no removals from _slotMap, Last() yields the row just opened, so the index
                // goes into the current row.
                _slotMap.Last().Value.Add(n);
                
                ++i;
            }
        }

        for (var i = 0; i < cnt; ++i)
        {
            // Registers every row with the height matching its kind.
            Slots.AddItem(i, _slotMap[i] is null ? CategorySize : SlotSize);
        }

        SetSlotsInfo(totalCount, totalMaxCount);
    }

    private void SetSlotsInfo(int count, int maxCount)
    {
        // Reads the current tab button's label to build the title for the daily and owned modes.
        var selectedName = BookTabController.TabButtons[BookTabController.CurrentTabIndex].GetComponentInChildren<UILabel>();
        
        switch (_showType)
        {
            case CardBookShowType.Normal:
                // Each mode's button label names the mode the button will switch to next, matching
                // the cycle in OnShowDailyAcquiredCharacterButtonClick.
                CountLabel.text = Core.Utility.Nls.Format("{0} 캐릭터", GetTabName()) 
                                    + $"  {count}/ {maxCount}"; 
                ShowTypeChangeButtonLabel.text = Core.Utility.Nls.Format("오늘 뽑은 캐릭터 보기 ({0})", _dailyAcquiredCharacters.Count);
                break;
            
            case CardBookShowType.DailyAcquired:
                CountLabel.text = Core.Utility.Nls.Format("오늘 뽑은 {0} 캐릭터", selectedName.text)
                                    + $"  {count}";
                ShowTypeChangeButtonLabel.text = Core.Utility.Nls.Str("보유한 캐릭터 보기");
                break;
            
            case CardBookShowType.Have:
                CountLabel.text = Core.Utility.Nls.Format("보유한 {0} 캐릭터", selectedName.text)
                                    + $"  {count}/ {maxCount}";
                ShowTypeChangeButtonLabel.text = Core.Utility.Nls.Str("전체 캐릭터 보기");
                break;
        }
    }

    private string GetTabName()
    {
        // Tab indices map to the same elements as in RefreshItems.
        return BookTabController.CurrentTabIndex switch
        {
            0 => Core.Utility.Nls.Str("전체"),
            1 => CharacterElement.Water.ToLocaleString(false),
            2 => CharacterElement.Fire.ToLocaleString(false),
            3 => CharacterElement.Wind.ToLocaleString(false),
            4 => CharacterElement.Earth.ToLocaleString(false),
            _ => string.Empty
        };
    }

    private GameObject OnShowItem(int id)
    {
        // The row kind is decided by whether the row map holds null at this index.
        return _slotMap[id] is null ? OnShowCategory(id) : OnShowCharacterRow(id);
    }

    private GameObject OnShowCategory(int id)
    {
        GameObject rowObj;
        GameObject category;
        
        // Reuses the most recently hidden header row when one is cached.
        if (_categoryCache.Any())
        {
            rowObj = _categoryCache[_categoryCache.Count - 1];
            rowObj.SetActive(true);
            _categoryCache.RemoveAt(_categoryCache.Count - 1);
			
            category = rowObj.transform.GetChild(0).gameObject;
        }
        else
        {
            rowObj = NGUITools.AddChild(Slots.gameObject);
            category = NGUITools.AddChild(rowObj, CategoryTemplate);
            // Shifts the header down by half its height, -30, so it sits inside a row laid out
            // from its top edge.
            category.transform.localPosition = new Vector3(0.0f, -CategorySize / 2.0f, 0.0f);
            category.SetActive(true);
        }

        var accessor = category.GetComponent<CardBookCategoryTemplateAccessor>();
        accessor.NameLabel.text = _categoryName[id];
        accessor.CountLabel.text = _categoryCount[id];
        
        return rowObj;
    }

    private GameObject OnShowCharacterRow(int id)
    {
        GameObject rowObj;
        
        // Reuses a hidden character row when one is cached; its slots are already built and
        // positioned.
        if (_itemCache.Any())
        {
            rowObj = _itemCache[_itemCache.Count - 1];
            rowObj.SetActive(true);
            _itemCache.RemoveAt(_itemCache.Count - 1);
        }
        else
        {
            rowObj = NGUITools.AddChild(Slots.gameObject);

            for (var i = 0; i < ColsInRow; ++i)
            {
                var slot = NGUITools.AddChild(rowObj, SlotTemplate);
                // Centers the row on x = 0. With 9 slots of 100, x runs from -400 to 400 and y is
                // -50.
                slot.transform.localPosition = new Vector3(i * SlotSize - SlotSize * (ColsInRow - 1) / 2.0f, -SlotSize / 2.0f, 0.0f);
                slot.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                
                // Drags that start on a slot are passed to the scroll view so the grid can still
                // be scrolled.
                var forwarders = slot.GetComponentsInChildren<UIDragForwarder>(includeInactive: true);
                
                foreach (var forwarder in forwarders)
                {
                    forwarder.Target = Slots;
                }
            }
        }
        
        List<Character> characters;
        
        switch (_showType)
        {
            case CardBookShowType.Normal:
                characters = _characters;
                break;
            
            case CardBookShowType.DailyAcquired:
                characters = _dailyAcquiredCharacters;
                break;

            case CardBookShowType.Have:
                characters = _haveCharacters;
                break;

            default:
                return rowObj;
        }

        for (var i = 0; i < ColsInRow; ++i)
        {
            // Child i is slot column i, because the slots were added in column order.
            var slot = rowObj.transform.GetChild(i);

            if (i < _slotMap[id].Count)
            {
                var character = characters[_slotMap[id][i]];
                var accessor = slot.GetComponent<CardBookSlotAccessor>();
                var characterCardId = character.CardId;
                var state = G.Uc.GetCardState(characterCardId);
                var isMaxLevel = state == UserCardState.MaxLevel;
                var showCondition = GetShowCondition(character.Id);

                accessor.CharacterSlot.CharacterId = character.Id;
                accessor.CharacterSlot.BindClickToDetailDialog(bind: true);
                // The overlay covers characters that fail the current show condition.
                accessor.Overlay.gameObject.SetActive(!showCondition);
                accessor.MaxLevelLabel.gameObject.SetActive(isMaxLevel);
                accessor.New.gameObject.SetActive(G.IsUserCardNew(characterCardId));

                slot.gameObject.SetActive(true);
            }
            else
            {
                // Unused columns in the last, partial row of a rarity are hidden.
                slot.gameObject.SetActive(false);
            }
        }

        return rowObj;
    }

    private void OnHideItem(int id, GameObject go)
    {
        go.SetActive(false);
        
        // Sorts the row into the cache of its kind using _slotMap, so the map must still be the
        // one the row was shown with.
        if (_slotMap[id] is null)
        {
            _categoryCache.Add(go);
        }
        else
        {
            _itemCache.Add(go);
        }
    }

    private bool GetShowCondition(int characterId)
    {
        switch (_showType)
        {
            // In these modes a character counts as shown when its card state is anything but None.
            case CardBookShowType.Normal:
            case CardBookShowType.DailyAcquired:
                var character = Character.Table[characterId];
                var cardId = character.CardId;
                var state = G.Uc.GetCardState(cardId);
                return state != UserCardState.None;
            
            case CardBookShowType.Have:
                // In the owned mode only characters present in the inventory count.
                return _inventoryCharacterMap.ContainsKey(characterId);

            default:
                return false;
        }
    }

    public void OnShowDailyAcquiredCharacterButtonClick()
    {
        // Cycles Normal → DailyAcquired → Have → Normal. It rebuilds the grid from lists already
        // built, without reloading the characters.
        var showType = (int)_showType + 1;
        _showType = (CardBookShowType)(showType % 3);

        ShowItems();
    }

    public void OnCloseButtonClick()
    {
        Hide();
    }
}
