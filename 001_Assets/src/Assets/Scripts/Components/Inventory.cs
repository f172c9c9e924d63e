/*
 * Shows the user's item collection as a scrolling grid of four slots per row, built on demand by a
 * virtual scroll view. ShowItems takes a sorted snapshot of G.Uc.Items and sizes the view in rows.
 * The view then calls OnShowItem and OnHideItem as rows enter and leave, and these keep _itemMap
 * pointing at the slots now on screen. RefreshItemSlot fills one slot, either from the caller's
 * ItemShown callback or from a cleared default state. Update animates alphas on the mapped slots
 * each frame, and clicks and long presses are routed back through ItemClicked.
 */
using Core.Utility;
using Data;
using GameCommon.Data;
using GameCommon.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Grid width: row count, slot index (row * ColsInRow + col) and scroll-to-item all divide or
	/// multiply by this.
	/// </summary>
	private const int ColsInRow = 4;
	/// <summary>
	/// Row height passed to the scroll view, and also the horizontal spacing between slots in a
	/// row.
	/// </summary>
	private const int SlotSize = 104;

	public UILabel CountLabel;
	public UILabel CountLabelMax;
	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public SortDropDown SortDropDown;

	/// <summary>
	/// Pool of hidden row objects handed back by OnHideItem; OnShowItem reuses the most recently
	/// pooled row before creating a new one.
	/// </summary>
	private readonly List<GameObject> _itemCache = new List<GameObject>();
	/// <summary>
	/// Maps an item id to the slot that shows it, for rows currently on screen only. Entries are
	/// added in OnShowItem and removed in OnHideItem, so refresh and animation skip items that are
	/// scrolled away.
	/// </summary>
	private readonly Dictionary<int, InventorySlotAccessor> _itemMap = new Dictionary<int, InventorySlotAccessor>();
	/// <summary>
	/// Sorted snapshot from the last ShowItems. When RemoveVisible is set, index 0 holds a key-0
	/// entry with a null value that stands for the remove slot.
	/// </summary>
	private List<KeyValuePair<int, UserItem>> _itemList = new List<KeyValuePair<int, UserItem>>();
	private BlinkTimer _blinkTimer = new BlinkTimer(1.0f);
	private BlinkTimer _blinkTimerForNew = new BlinkTimer(0.66f);

	public Action<int> ItemClicked;

	private bool _removeVisible;

	public bool RemoveVisible
	{
		get { return _removeVisible; }
		// Changing this rebuilds the grid, because the remove slot shifts every item index by one;
		// setting the same value does nothing.
		set
		{
			if (_removeVisible != value)
			{
				_removeVisible = value;
				ShowItems();
			}
		}
	}

	private bool _removeEnable;

	public bool RemoveEnable
	{
		get { return _removeEnable; }
		// Also rebuilds, since the remove slot's overlay and click handling depend on this flag.
		set
		{
			if (_removeEnable != value)
			{
				_removeEnable = value;
				ShowItems();
			}
		}
	}

	/// <summary>
	/// Callback that decides per item which flags and texts a slot shows; when null, slots are
	/// drawn in their cleared default state.
	/// </summary>
	public ItemShowDelegate ItemShown;

	/// <summary>
	/// Bit flags an ItemShown callback combines to describe one slot; SetSlotStateTag shows only
	/// the highest-priority tag among them.
	/// </summary>
	[Flags]
	public enum ItemShowFlags
	{
		None = 0,
		Invincible = 1 << 0,
		ToggleVisible = 1 << 1,
		IsOverlay = 1 << 2,
		IsOverlayBottom = 1 << 3,
		EvolveTarget = 1 << 4,
		RaiseTarget = 1 << 5,
		TranscendTarget = 1 << 6,
		IsLeader = 1 << 7,
		IsUse = 1 << 8,
		IsFavorite = 1 << 9,
		Glow = 1 << 10,
		IsSpecial2 = 1 << 11,
		HasLeaderEffect = 1 << 12,
		AwakenTarget = 1 << 13,
		IsMaterial = 1 << 14,
		IsMaxTranscendence = 1 << 15,
		IsGachaOnly = 1 << 16,
	}

	/// <summary>
	/// The callback starts with None and empty strings and may set any of them; an empty string
	/// leaves the matching element hidden.
	/// </summary>
	public delegate void ItemShowDelegate(int itemId, ref ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText);

	/// <summary>
	/// Optional primary ordering by item id; ties fall back to the comparison chosen in the sort
	/// drop-down.
	/// </summary>
	public Comparison<int> SortComparison;

	private bool _isLongPressEnabled = true;
	private bool _isClickEnable = true;
	/// <summary>
	/// With clicks disabled, only the item with this id still reacts to clicks; -1 means none.
	/// </summary>
	private int _clickTargetItemId = -1;

	public ItemSort.Criteria Sort
	{
		get;
		private set;
	}

	private int _cursorItemId;

	public int Cursor
	{
		get { return _cursorItemId; }
		// Repaints both the old and the new cursor item so the change shows at once; slots that
		// are off screen are skipped by RefreshItem.
		set
		{
			if (_cursorItemId == value)
				return;

			int pre = _cursorItemId;
			_cursorItemId = value;
			RefreshItem(pre);
			RefreshItem(_cursorItemId);
		}
	}

	private bool _isSortInfoVisible;

	public bool IsSortInfoVisible
	{
		get { return _isSortInfoVisible; }
		set
		{
			// Alphas are restored only when switching off; switching on lets Update start pulsing
			// on the next frame.
			if (_isSortInfoVisible != value && value == false)
			{
				ResetItemSortInfo();
			}
			_isSortInfoVisible = value;
		}
	}

	private bool _sortItemIsUse;

	/// <summary>
	/// Wires the scroll view and drop-down callbacks before Start or OnEnable can build the grid.
	/// </summary>
	protected void Awake()
	{
		Sort = ItemSort.Criteria.Recommended;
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
		// Rebuilds the grid whenever a UserItemChangeEvent fires while the component is enabled.
		// The immediate rebuild waits until G.Uc and GameRule.Data exist.
		G.EventSystem.RegisterListener<UserItemChangeEvent>(ShowItems);
		if (G.Uc != null && GameRule.Data != null)
			ShowItems();
	}

	protected void OnDisable()
	{
		// Removes every listener this component registered, including the ShowItems one added in
		// OnEnable.
		G.EventSystem.UnregisterListenerAll(this);
	}

	public void SetLongPressEnable(bool value)
	{
		_isLongPressEnabled = value;
	}

	public void SetClickEnable(bool value, int clickableItemIdWhenDisabled = -1)
	{
		_isClickEnable = value;
		_clickTargetItemId = clickableItemIdWhenDisabled;
	}

	public void SetDragable(bool value)
	{
		Slots.IsDragable = value;
	}

	/// <summary>
	/// Order matters: Cursor and RemoveVisible setters can repaint or rebuild right away.
	/// RefreshItemAll then repaints the visible slots with the new callbacks but does not re-sort,
	/// so _sortItemIsUse takes effect on the next ShowItems.
	/// </summary>
	public void Bind(Action<int> itemClicked, ItemShowDelegate itemShown,
		bool removeVisible = false, bool sortItemIsUse = false)
	{
		ItemClicked = itemClicked;
		ItemShown = itemShown;
		Cursor = 0;
		SortComparison = null;
		RemoveVisible = removeVisible;
		RemoveEnable = false;
		_sortItemIsUse = sortItemIsUse;
		RefreshItemAll();
	}

	public void OnCharacterChange(int id)
	{
		RefreshItemAll();
	}

	protected void Update()
	{
		UpdateItemAlpha();
		if (IsSortInfoVisible)
		{
			UpdateItemSortInfo();
		}
	}

	public void UpdateItemAlpha()
	{
		// PingPong(t, 1.7) moves between 0 and 1.7; times 1.4, clamped to 1.5, minus 0.5 gives
		// -0.5 to 1.0. For example, 0.5 becomes 0.2, and anything from about 1.07 up holds at 1.0,
		// so the pulse rests fully opaque for part of each cycle.
		var alpha0 = Mathf.Min(Mathf.PingPong(RealTime.time, 1.7f) * 1.4f, 1.5f) - 0.5f;
		foreach (var accessor in _itemMap.Values)
		{
			if (accessor.BottomNumber.gameObject.activeSelf)
			{
				accessor.BottomNumber.alpha = alpha0;
			}
			if (accessor.SpecialMessage.gameObject.activeSelf)
			{
				accessor.SpecialLabel.alpha = alpha0;
				accessor.SpecialFrame.alpha = alpha0;
			}
			if (accessor.OverlayBottom.gameObject.activeSelf)
			{
				accessor.OverlayBottom.alpha = alpha0;
			}
		}

		_blinkTimer.Update(RealTime.deltaTime);
		_blinkTimerForNew.Update(RealTime.deltaTime);
		// For a Location of 1 this gives 1.0, and anything at 0.2 or below clamps to 0, so the
		// glow stays dark for part of the blink.
		var alpha1 = Mathf.Max(_blinkTimer.Location * 1.25f - 0.25f, 0);
		var alpha2 = _blinkTimerForNew.Location * 0.9f;

		foreach (var accessor in _itemMap.Values)
		{
			if (accessor.Glow.gameObject.activeSelf)
			{
				// Every UIWidget under the glow object gets the same alpha, so all glow sprites
				// blink together.
				foreach(var blinksprite in accessor.Glow.GetComponentsInChildren<UIWidget>())
				{
					blinksprite.alpha = alpha1;
				}
			}
			if (accessor.New.gameObject.activeSelf)
			{
				accessor.New.alpha = alpha2;
			}
		}
	}

	public void UpdateItemSortInfo()
	{
		// PingPong(t, 0.7) plus 0.3 pulses between 0.3 and 1.0; the Min has no effect because
		// PingPong never exceeds 0.7.
		var alpha0 = Mathf.Min(Mathf.PingPong(RealTime.time, 0.7f), 0.7f) + 0.3f;
		var alpha1 = Mathf.Min(Mathf.PingPong(RealTime.time, 1.7f) * 1.4f, 1.5f) - 0.5f;
		foreach (var accessor in _itemMap.Values)
		{
			// Only the slot element that matches the current sort criterion pulses;
			// ResetItemSortInfo puts them back to 1 when the criterion changes or the info is
			// hidden.
			var sortCriteria = (ItemSort.Criteria)SortDropDown.Value;
			switch (sortCriteria)
			{
				case ItemSort.Criteria.Level:
					accessor.CharacterSlot.LevelLabel.alpha = alpha0;
					accessor.CharacterSlot.LevelText.alpha = alpha0;
					break;
				case ItemSort.Criteria.PowerLevel:
					accessor.CharacterSlot.PowerLabel.alpha = alpha0;
					accessor.CharacterSlot.PowerLabelShadow.alpha = alpha0;
					break;
				case ItemSort.Criteria.Grade:
					accessor.CharacterSlot.StarsRoot.alpha = alpha0;
					break;
				case ItemSort.Criteria.Class:
					accessor.CharacterSlot.ClassImage.alpha = alpha0;
					break;
				case ItemSort.Criteria.Skill:
					// Only one of the two skill icon groups is active, as
					// RefreshItemSlotWithItemShown sets them, so only that group pulses.
					if (accessor.ActiveSkillIcon_Active.activeSelf)
					{
						accessor.ActiveSkillIcon_Active_Icon.alpha = alpha1;
						accessor.ActiveSkillIcon_Active_Label.alpha = alpha1;
					}
					else
					{
						accessor.ActiveSkillIcon_Inactive_Icon.alpha = alpha1;
						accessor.ActiveSkillIcon_Inactive_Label.alpha = alpha1;
					}
					break;
			}
		}
	}

	public void ShowItems()
	{
		if (G.Uc == null)
			return;

		// The scroll offset is saved so that clearing and re-adding rows keeps the user's
		// position.
		var sv = Slots.ViewOffset;

		_itemList = G.Uc.Items.ToList();
		if (_sortItemIsUse)
		{
			// In use mode, CheckParameter can settle the order first. Otherwise Compare_Base_Use
			// orders the items, and only its ties reach the normal sort comparison.
			_itemList.Sort((x, y) =>
			{
				int res;
				if (!ItemSort.CheckParameter(x.Key, y.Key, out res))
				{
					return res;
				}
				res = ItemSort.Compare_Base_Use(x.Key, y.Key);
				if (res != 0)
				{
					return res;
				}
				return GetItemSortComparison().Invoke(x, y);
			});
		}
		else
		{
			_itemList.Sort(GetItemSortComparison());
		}

		// Rows cover at least the full inventory size, so empty capacity shows as blank slots.
		// Example: 10 items, size 12, remove slot on gives 13 slots, and (13 + 3) / 4 = 4 rows.
		var itemCount = Math.Max(_itemList.Count, G.Uc.User.GetInventorySize()) + (RemoveVisible ? 1 : 0);
		if (RemoveVisible)
		{
			// Inserted after sorting so the remove slot always stays first.
			_itemList.Insert(0, new KeyValuePair<int, UserItem>(0, null));
		}

		Slots.Clear();

		for (var i = 0; i < (itemCount + (ColsInRow - 1)) / ColsInRow; i++)
		{
			Slots.AddItem(i, SlotSize);
		}

		Slots.ViewOffset = sv;
		Slots.TryUpdateView();

		// The first color tag is used when the item count exceeds the inventory size, the second
		// otherwise.
		string numbersColor = (G.Uc.Items.Count > G.Uc.User.GetInventorySize()) ? "[fe4c4c]" : "[633a39]";
		CountLabel.text = "[633a39]" + Nls.Str("내 캐릭터") + string.Format(" {0}{1}", numbersColor, G.Uc.Items.Count);
		CountLabelMax.text = string.Format("/ {0}", G.Uc.User.GetInventorySize());

		//최대 글자수가 한 줄을 넘어가게 되면, 폰트 사이즈농 깨질 수 있으므로 조정.
		if (CountLabel.width >= 200)
		{
			// Past 200 pixels the label is capped and its text shrunk; narrower text lets the
			// label size itself.
			CountLabel.overflowMethod = UILabel.Overflow.ShrinkContent;
			CountLabel.width = 200;
		}
		else
		{
			CountLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		}
	}

	private Comparison<KeyValuePair<int, UserItem>> GetItemSortComparison()
	{
		// The drop-down value is cast directly to ItemSort.Criteria, so its values must match that
		// enum.
		var defaultComparison = ItemSort.GetComparison((ItemSort.Criteria)SortDropDown.Value);

		if (SortComparison != null)
		{
			return delegate (KeyValuePair<int, UserItem> x, KeyValuePair<int, UserItem> y)
			{
				var ret = SortComparison(x.Key, y.Key);
				return ret == 0 ? defaultComparison(x.Key, y.Key) : ret;
			};
		}
		else
		{
			return delegate (KeyValuePair<int, UserItem> x, KeyValuePair<int, UserItem> y)
			{
				return defaultComparison(x.Key, y.Key);
			};
		}
	}

	/// <summary>
	/// Returns null for items whose row is not on screen, since _itemMap only holds visible rows.
	/// </summary>
	public GameObject GetItemShown(int itemId)
	{
		InventorySlotAccessor result;
		return _itemMap.TryGetValue(itemId, out result) ? result.gameObject : null;
	}

	public void SetViewPositionToItem(int itemId)
	{
		var index = _itemList.FindIndex(x => x.Key == itemId);
		if (index < 0)
			return;

		// Aims one row above the item's row, for example index 9 gives 9 / 4 - 1 = 1. Items in the
		// first row give -1.
		var viewIndex = index / ColsInRow - 1;
		Slots.SetViewPositionToItem(viewIndex);
		Slots.TryUpdateView();
	}

	/// <summary>
	/// Indexes the sorted snapshot, which includes the key-0 remove entry at 0 when RemoveVisible
	/// is set; an index outside the list throws.
	/// </summary>
	public int GetItemIdBySortedIndex(int sortedIndex)
	{
		return _itemList[sortedIndex].Key;
	}

	public void RefreshItem(int itemId)
	{
		InventorySlotAccessor accessor;
		if (_itemMap.TryGetValue(itemId, out accessor))
			RefreshItemSlot(accessor, itemId);
	}

	public void RefreshItemAll()
	{
		foreach (var pair in _itemMap)
		{
			RefreshItemSlot(pair.Value, pair.Key);
		}
	}

	private void RefreshItemSlot(InventorySlotAccessor accessor, int itemId)
	{
		// If G.Uc no longer returns this item, the slot is left as it was.
		var item = G.Uc.GetItem(itemId);
		if (item == null)
			return;

		if (ItemShown != null)
		{
			RefreshItemSlotWithItemShown(accessor, itemId);
		}
		else
		{
			// Without a callback every overlay, tag and marker is cleared before the item data
			// goes in.
			InitSlotAccessor(accessor);
		}

		accessor.CharacterSlot.Set(item, itemId);
		// Handlers are reassigned on each refresh because slot objects are reused across rows and
		// items.
		accessor.CharacterSlot.Clicked = OnItemClick;
		accessor.CharacterSlot.LongPressed = OnItemLongPressed;

		accessor.Favorite.gameObject.SetActive(item.IsProtected);

		accessor.New.gameObject.SetActive(G.IsUserItemNew(itemId));

		// These markers come only from the character class: Rare shows the exp-material icon, Epic
		// the evolve-material icon.
		accessor.ExpMaterialIcon.gameObject.SetActive(item.Character.Class == CharacterClass.Rare);
		accessor.EvolveMaterialIcon.gameObject.SetActive(item.Character.Class == CharacterClass.Epic);

		//목록에는 기본적으로 제거버튼이 없다.
		accessor.RemoveIcon.SetActive(false);
	}

	private void RefreshItemSlotWithItemShown(InventorySlotAccessor accessor, int itemId)
	{
		var item = G.Uc.GetItem(itemId);

		var flags = ItemShowFlags.None;
		var specialMsg = string.Empty;
		var bottomNum = string.Empty;
		var iconNumberText = string.Empty;

		ItemShown(itemId, ref flags, ref specialMsg, ref bottomNum, ref iconNumberText);

		//Invincible
		float alpha = ((flags & ItemShowFlags.Invincible) != ItemShowFlags.None) ? 0.25f : 1.0f;
		accessor.CharacterSlot.Alpha = alpha;

		//IsOverlay
		accessor.Overlay.gameObject.SetActive((flags & ItemShowFlags.IsOverlay) != ItemShowFlags.None);

		//IsOverlayBottom
		accessor.OverlayBottom.gameObject.SetActive((flags & ItemShowFlags.IsOverlayBottom) != ItemShowFlags.None);

		//Glow
		accessor.Glow.gameObject.SetActive((flags & ItemShowFlags.Glow) != ItemShowFlags.None);

		//ToggleVisible
		accessor.Toggle.gameObject.SetActive((flags & ItemShowFlags.ToggleVisible) != ItemShowFlags.None);

		//새로 주어지는 IsSpecial2를 위해 추가된 코드
		accessor.SpecialFrame.spriteName = ((flags & ItemShowFlags.IsSpecial2) != ItemShowFlags.None)
			? "CharacterSlot_Tag_Frame_01"
			: "CharacterSlot_Tag_Frame";

		//SpecialMessage
		if (!string.IsNullOrEmpty(specialMsg))
		{
			accessor.SpecialLabel.text = specialMsg;
			accessor.SpecialMessage.SetActive(true);
			// The message turns on the bottom overlay unless the full overlay is already shown.
			if ((flags & ItemShowFlags.IsOverlay) == ItemShowFlags.None)
				accessor.OverlayBottom.gameObject.SetActive(true);	// 메시지와 반투명 오버레이Bottom 이미지를 연동
		}
		else
		{
			accessor.SpecialMessage.SetActive(false);
		}

		//BottomNumber
		if (!string.IsNullOrEmpty(bottomNum))
		{
			accessor.BottomNumber.text = bottomNum;
			accessor.BottomNumber.gameObject.SetActive(true);
		}
		else
		{
			accessor.BottomNumber.gameObject.SetActive(false);
		}

		// The skill icon is filled only while the sort info is shown for the Skill criterion;
		// otherwise it is hidden.
		if (IsSortInfoVisible && SortDropDown.Value == (int)ItemSort.Criteria.Skill)
		{
			accessor.ActiveSkillIcon.SetActive(true);
			accessor.ActiveSkillIcon_Active.SetActive(item.Character.ActiveSkill != null);
			accessor.ActiveSkillIcon_Inactive.SetActive(item.Character.ActiveSkill == null);

			if (accessor.ActiveSkillIcon_Active.activeSelf)
			{
				// Loads asynchronously; a slot without an active skill skips the load and keeps
				// the inactive icon.
				StartCoroutine(ProcessLoadSkillIcon(accessor.ActiveSkillIcon_Active_Icon, item.Character.ActiveSkillId));
				accessor.ActiveSkillIcon_Active_Label.text = item.Character.ActiveSkill.Name;
			}
		}
		else
		{
			accessor.ActiveSkillIcon.SetActive(false);
		}

		SetSlotStateTag(accessor, flags, iconNumberText);
	}

	private IEnumerator ProcessLoadSkillIcon(UITexture texture, int skillId)
	{
		// Tags the texture's object with the requested skill id before the load starts. Slots are
		// reused while scrolling, so a late result is applied only if the tag still matches.
		texture.gameObject.SetBoundParameter(skillId);

		var rr = new ResourceRequest<Texture2D>()
		{
			Id = string.Format("SkillIcon/{0}", skillId),
		};
		// The load request runs as a nested coroutine, and rr.Result is read after it finishes.
		yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2D(rr, true));

		if (rr.Result != null && skillId == texture.gameObject.GetBoundParameter<int>())
		{
			texture.mainTexture = rr.Result;
		}
	}

	/// <summary>
	/// Only one tag is shown, chosen by this chain's order. Example: IsLeader together with IsUse
	/// shows only the leader tag. The team icon with iconNumberText beats every tag in the second
	/// group. The named arguments, not the local variable names, decide which color goes to which
	/// label property.
	/// </summary>
	private void SetSlotStateTag(InventorySlotAccessor accessor, ItemShowFlags flags, string iconNumberText)
	{
		string text;
		Color gradientTop, gradientBottom, outlineColor, glowColor;

		// 오른쪽 정렬 태그
		if ((flags & ItemShowFlags.EvolveTarget) != ItemShowFlags.None)
		{
			text = Nls.Str("진화대상");
			gradientTop = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			gradientBottom = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
			glowColor = new Color(1.00f, 1.00f, 1.00f);
			SetSlotStateTagInternal(accessor, textWidth: 90, text: text, textX: 0f, textY: 0f,
				gradientTop: glowColor, gradientBottom: gradientBottom, outlineColor: outlineColor, glowColor: gradientTop);
		}
		// 리더 태그
		else if ((flags & ItemShowFlags.IsLeader) != ItemShowFlags.None)
		{
			text = Nls.Str("리더");
			outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
			SetSlotStateTagInternal(accessor, spriteName: "CharacterSlot_Tag_Leader", text: text, textWidth: 45, textX: 0f, textY: 5f,
				gradientTop: new Color(0.98f, 0.9f, 1f), gradientBottom: new Color(1f, 0.24f, 0.88f), outlineColor: outlineColor, glowColor: new Color());
		}
		// 초월대상 태그
		else if ((flags & ItemShowFlags.TranscendTarget) != ItemShowFlags.None)
		{
			text = Nls.Str("초월대상");
			outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
			gradientTop = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			gradientBottom = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
				gradientTop: new Color(1f, 1f, 1f), gradientBottom: gradientTop, outlineColor: outlineColor, glowColor: gradientBottom);
		}
		// 강화대상 태그
		else if ((flags & ItemShowFlags.RaiseTarget) != ItemShowFlags.None)
		{
			text = Nls.Str("강화대상");
			outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
			gradientTop = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			glowColor = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
			SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
				gradientTop: new Color(1f, 1f, 1f), gradientBottom: gradientTop, outlineColor: outlineColor, glowColor: glowColor);
		}
		// 좋아요 태그
		else if ((flags & ItemShowFlags.IsFavorite) != ItemShowFlags.None)
		{
			text = Nls.Str("좋아요");
			outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
			gradientTop = new Color(0.90f, 0.75f, 0.92f);	// E6BFEA
			gradientBottom = new Color(0.90f, 0.75f, 0.53f);	// E6BF87
			SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
				gradientTop: new Color(1.00f, 0.86f, 0.53f), gradientBottom: gradientTop, outlineColor: outlineColor, glowColor: gradientBottom);
		}
		else if (!String.IsNullOrEmpty(iconNumberText))
		{
			// An icon with a number and no text: the empty text keeps the label hidden.
			SetSlotStateTagInternal(accessor, spriteName: "CharacterSlot_Tag_Team", number: iconNumberText, text: "", textWidth: 90, textX: 0f, textY: 0f,
				gradientTop: new Color(), gradientBottom: new Color(), outlineColor: new Color(), glowColor: new Color());
		}
		else
		{
			// 왼쪽 정렬 태그
			if ((flags & ItemShowFlags.HasLeaderEffect) != ItemShowFlags.None)
			{
				text = Nls.Str("리더효과");
				outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
				glowColor = new Color(1.00f, 0.24f, 0.88f);	// FF3DE0
				gradientTop = new Color(1.00f, 0.24f, 0.88f);	// FF3DE0
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(0.98f, 0.9f, 1f), gradientBottom: glowColor, outlineColor: outlineColor, glowColor: gradientTop);
			}
			// 각성대상 태그
			else if ((flags & ItemShowFlags.AwakenTarget) != ItemShowFlags.None)
			{
				text = Nls.Str("각성대상");
				gradientTop = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
				glowColor = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
				gradientBottom = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(1.00f, 1.00f, 1.00f), gradientBottom: glowColor, outlineColor: gradientTop, glowColor: gradientBottom);
			}
			// 사용중 태그
			else if ((flags & ItemShowFlags.IsUse) != ItemShowFlags.None)
			{
				text = Nls.Str("사용중");
				gradientBottom = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
				gradientTop = new Color(1.00f, 0.08f, 0.08f);	// FF1414
				glowColor = new Color(1.00f, 0.08f, 0.08f);	// FF1414
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(1.00f, 0.43f, 0.39f), gradientBottom: gradientTop, outlineColor: gradientBottom, glowColor: glowColor);
			}
			// 재료 태그
			else if ((flags & ItemShowFlags.IsMaterial) != ItemShowFlags.None)
			{
				text = Nls.Str("재료");
				outlineColor = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
				gradientTop = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
				glowColor = new Color(1.00f, 0.86f, 0.53f);	// FFDB87
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(1.00f, 1.00f, 1.00f), gradientBottom: gradientTop, outlineColor: outlineColor, glowColor: glowColor);
			}
			// 풀초월 태그
			else if ((flags & ItemShowFlags.IsMaxTranscendence) != ItemShowFlags.None)
			{
				text = Nls.Str("풀초월");
				gradientBottom = new Color(0.16f, 0.08f, 0.06f, 0.86f);	// 291513
				gradientTop = new Color(1.00f, 0.08f, 0.08f);	// FF1414
				glowColor = new Color(1.00f, 0.08f, 0.08f);	// FF1414
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(1.00f, 0.43f, 0.39f), gradientBottom: gradientTop, outlineColor: gradientBottom, glowColor: glowColor);
			}
			// 뽑기 전용 태그
			else if ((flags & ItemShowFlags.IsGachaOnly) != ItemShowFlags.None)
			{
				text = Nls.Str("뽑기전용");
				glowColor = new Color(0.18f, 0.06300000f, 0.00f, 0.86f);
				gradientTop = new Color(1.00f, 0.87f, 0.00f);
				gradientBottom = new Color(0.18f, 0.06f, 0.00f);
				SetSlotStateTagInternal(accessor, text: text, textWidth: 90, textX: 0f, textY: 0f,
					gradientTop: new Color(1.00f, 0.87f, 0.00f), gradientBottom: gradientTop, outlineColor: glowColor, glowColor: gradientBottom);
			}
			// 태그 없음
			else
			{
				// No arguments hides both the icon and the label.
				SetSlotStateTagInternal(accessor);
			}
		}
	}

	private void SetSlotStateTagInternal(InventorySlotAccessor accessor, string spriteName = "", string number = "", string text = "", int textWidth = 90, float textX = 0f, float textY = 0f,
		Color gradientTop = new Color(), Color gradientBottom = new Color(), Color outlineColor = new Color(), Color glowColor = new Color())
	{
		// 초기화
		accessor.State.SetActive(false);

		// 아이콘 표시 관련
		if (!String.IsNullOrEmpty(spriteName))
		{
			accessor.State.SetActive(true);
			accessor.State_Icon.gameObject.SetActive(true);
			accessor.State_Icon.spriteName = spriteName;
			// The number is set even when empty, so a reused slot does not keep an earlier number.
			accessor.State_Icon_Number.text = number;
			accessor.State_Icon.MakePixelPerfect();
		}
		else
		{
			accessor.State_Icon.gameObject.SetActive(false);
		}

		// 텍스트 표시 관련
		if (!String.IsNullOrEmpty(text))
		{
			accessor.State.SetActive(true);
			accessor.State_Label.SetActive(true);
			accessor.State_Label.transform.SetLocalPositionXY(textX, textY);
			accessor.State_Label_Front.text = text;
			accessor.State_Label_Back.text = text;
			accessor.State_Label_Front.gradientTop = gradientTop;
			accessor.State_Label_Front.gradientBottom = gradientBottom;
			accessor.State_Label_Front.width = textWidth;
			accessor.State_Label_Back.width = textWidth;
			accessor.State_Label_Front.effectColor = outlineColor;
			accessor.State_Label_Back.effectColor = outlineColor;
			// The back label is drawn in the outline color under the front label.
			accessor.State_Label_Back.color = outlineColor;
			accessor.State_Label_Glow.color = glowColor;
		}
		else
		{
			accessor.State_Label.SetActive(false);
		}
	}

	/// <summary>
	/// Puts a slot back to an empty state; used for slots without a callback, for the remove slot,
	/// and for padding past the item list.
	/// </summary>
	private void InitSlotAccessor(InventorySlotAccessor accessor)
	{
		accessor.CharacterSlot.Clear();
		accessor.State.gameObject.SetActive(false);

		accessor.New.gameObject.SetActive(false);
		accessor.BottomNumber.gameObject.SetActive(false);
		accessor.Favorite.gameObject.SetActive(false);
		accessor.Toggle.gameObject.SetActive(false);
		accessor.Overlay.gameObject.SetActive(false);
		accessor.OverlayBottom.gameObject.SetActive(false);
		accessor.Glow.gameObject.SetActive(false);
		accessor.SpecialMessage.gameObject.SetActive(false);
		accessor.ExpMaterialIcon.gameObject.SetActive(false);
		accessor.EvolveMaterialIcon.gameObject.SetActive(false);
		accessor.RemoveIcon.SetActive(false);
		accessor.ActiveSkillIcon.SetActive(false);
	}

	private GameObject OnShowItem(int id)
	{
		GameObject row;
		// Reuses the last pooled row, whose children were laid out when it was first created.
		if (_itemCache.Any())
		{
			row = _itemCache[_itemCache.Count - 1];
			row.SetActive(true);
			_itemCache.RemoveAt(_itemCache.Count - 1);
		}
		else
		{
			row = NGUITools.AddChild(Slots.gameObject);

			for (var col = 0; col < ColsInRow; col++)
			{
				var slot = NGUITools.AddChild(row, SlotTemplate);
				// X positions run -156, -52, 52, 156 for columns 0 to 3, centring four 104-wide
				// slots; -52 is half a slot height.
				slot.transform.localPosition = new Vector3(col * SlotSize - 156, -52);
				slot.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

				// Drag input on a slot is forwarded to the scroll view so dragging over slots
				// still scrolls.
				foreach (var forwarder in slot.GetComponentsInChildren<UIDragForwarder>(true))
				{
					forwarder.Target = Slots;
				}
			}
		}

		for (var col = 0; col < ColsInRow; col++)
		{
			var t = row.transform.GetChild(col);

			// Row 2, column 3 maps to index 2 * 4 + 3 = 11 in the sorted list.
			var index = id * ColsInRow + col;
			if (index < _itemList.Count)
			{
				var slotItem = _itemList[index];
				if (slotItem.Key != 0)
				{
					var itemId = _itemList[index].Key;
					var accessor = t.GetComponent<InventorySlotAccessor>();
					RefreshItemSlot(accessor, itemId);
					t.gameObject.SetActive(true);

					// Registers the slot so refresh, animation and clicks can find it; OnHideItem
					// removes it when the row scrolls away.
					_itemMap[itemId] = accessor;
				}
				else if (index == 0)
				{
					t.gameObject.SetActive(true);
					var accessor = t.GetComponent<InventorySlotAccessor>();
					InitSlotAccessor(accessor);

					accessor.CharacterSlot.Clicked = OnItemClick;

					accessor.RemoveIcon.SetActive(true);

					// The overlay stays on while removing is not allowed; OnItemClick also ignores
					// this slot in that state.
					accessor.Overlay.gameObject.SetActive(!RemoveEnable);
				}
				else
				{
					t.gameObject.SetActive(true);
				}
			}
			else
			{
				var accessor = t.GetComponent<InventorySlotAccessor>();
				InitSlotAccessor(accessor);

				// Slots past the items are shown blank up to the inventory size (plus the remove
				// slot); those beyond it are hidden, so the last row can end early.
				t.gameObject.SetActive(index < G.Uc.User.GetInventorySize() + (RemoveVisible ? 1 : 0));
			}
		}

		return row;
	}

	private void OnHideItem(int id, GameObject go)
	{
		for (var i = 0; i < go.transform.childCount; i++)
		{
			var accessor = go.transform.GetChild(i).GetComponent<InventorySlotAccessor>();
			// Unmaps by the id each slot last showed before the row goes back to the pool.
			var itemId = accessor.CharacterSlot.InventoryItemId;
			_itemMap.Remove(itemId);
		}

		go.SetActive(false);
		_itemCache.Add(go);
	}

	private void OnItemClick(CharacterSlot slot)
	{
		// When clicks are disabled, only _clickTargetItemId still gets through.
		if (!_isClickEnable && _clickTargetItemId != slot.InventoryItemId) return;

		// The remove slot has id 0 and is reported only when RemoveEnable is set; otherwise it
		// falls through and stops at the CharacterId check.
		if (slot.InventoryItemId == 0 && RemoveEnable)
		{
			if (ItemClicked != null)
			{
				ItemClicked(slot.InventoryItemId);
			}
			return;
		}

		// 서버와 데이터 불일치 때문에 발생하는 튕김 버그 수정
		if (slot.CharacterId == 0)
		{
			return;
		}

		InventorySlotAccessor accessor = _itemMap[slot.InventoryItemId];
		if (ItemClicked != null)
		{
			ItemClicked(slot.InventoryItemId);
		}

		// Clicking an item clears its new mark both in the data and on the slot.
		if (G.IsUserItemNew(slot.InventoryItemId))
			G.RemoveUserItemNew(slot.InventoryItemId);

		accessor.New.gameObject.SetActive(false);
	}

	private void OnItemLongPressed(CharacterSlot slot)
	{
		if (!_isLongPressEnabled)
			return;

		// Long pressing the remove slot acts like a click; long pressing an item opens its detail
		// dialog and does not call ItemClicked.
		if (slot.InventoryItemId == 0 && RemoveEnable)
		{
			if (ItemClicked != null)
			{
				ItemClicked(slot.InventoryItemId);
			}
			return;
		}

		// 서버와 데이터 불일치 때문에 발생하는 튕김 버그 수정
		if (slot.CharacterId == 0)
		{
			return;
		}

		InventorySlotAccessor accessor = _itemMap[slot.InventoryItemId];
		if (G.IsUserItemNew(slot.InventoryItemId))
			G.RemoveUserItemNew(slot.InventoryItemId);

		accessor.New.gameObject.SetActive(false);

		accessor.CharacterSlot.ShowDetailDialog();
	}

	private void OnSortDropDownValueChanged(int criteria)
	{
		if (IsSortInfoVisible)
		{
			// Alphas are reset before the rebuild because the pulsing element depends on the old
			// criterion.
			ResetItemSortInfo();
		}

		AudioController.Play("ButtonDefault");
		ShowItems();
	}

	private void ResetItemSortInfo()
	{
		// Only slots on screen are reset; rows refreshed later are drawn again by RefreshItemSlot.
		foreach (var accessor in _itemMap.Values)
		{
			accessor.CharacterSlot.StarsRoot.alpha = 1f;
			accessor.CharacterSlot.ClassImage.alpha = 1f;
			accessor.CharacterSlot.LevelText.alpha = 1f;
			accessor.CharacterSlot.LevelLabel.alpha = 1f;
			accessor.CharacterSlot.PowerLabel.alpha = 1f;
			accessor.CharacterSlot.PowerLabelShadow.alpha = 1f;

			accessor.ActiveSkillIcon_Active_Icon.alpha = 1f;
			accessor.ActiveSkillIcon_Active_Label.alpha = 1f;

			accessor.ActiveSkillIcon_Inactive_Icon.alpha = 1f;
			accessor.ActiveSkillIcon_Inactive_Label.alpha = 1f;
		}
	}

	private void OnUserDataOrItemChange()
	{
		ShowItems();
	}
}
