/*
 * Fills a modal dialog with one character's details and answers its buttons, for several sources:
 * an owned item, a bare character record, a card book entry, a hall of fame entry, a friend's
 * digest or team member, or a soul stone. Each public Set method first calls InitLayout to show
 * one source-specific panel and place the shared blocks, then InitItem to fill the shared
 * portrait, stats, skills, awakening slots and tags, then fills its own panel. The fields _itemId,
 * _characterId and _userId keep what the button handlers later act on. OnHide destroys the
 * awakening slots built on each fill so the next fill starts empty.
 */
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Common.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;

public class CharacterDetailDialog : UiDialog
{
	/// <summary>
	/// Selects which source-specific panel InitLayout shows and where it places the shared stat,
	/// leader, skill and description blocks.
	/// </summary>
	private enum Layout
	{
		Item,
		Friend,
		CardBook,
		Character,
		SoulStone,
		HallOfFame
	}

    public CharacterDetailDialogAccessor Accessor;
    public PageNavigator PageNavigator;
	/// <summary>
	/// These ids use -1 to mean unset, and OnEvolveInfoClick and OnFavoriteClick check for it. Only
	/// SetItem and SetSoulStone write _itemId, and the other Set methods leave it as it was.
	/// </summary>
	private int _itemId = -1;
    private int _characterId = -1;
	private int _userId = -1;
	/// <summary>
	/// Resolved lazily by the property below.
	/// </summary>
	private LeaderSkillInfo _leaderSkillInfo;
    public LeaderSkillInfo LeaderSkillInfo
    {
        get
        {
            // On first access the component is looked up inside the instance that the
            // PrefabInstance on the accessor's object produces, then cached for later calls.
            if (_leaderSkillInfo == null)
            {
                var go = Accessor.Base_LeaderEffect_LeaderSkillInfoPrefabInstance;
                _leaderSkillInfo = go.GetComponent<PrefabInstance>().GetInstance().GetComponent<LeaderSkillInfo>();
            }
            return _leaderSkillInfo;
        }
    }
	/// <summary>
	/// Holds the tooltip objects of the filled awakening slots only, so SetToolTipActive can toggle
	/// them; InitAwakeningData rebuilds it and OnHide clears it.
	/// </summary>
	private List<GameObject> _awakeningToolTips;
	/// <summary>
	/// Set by InitTooltipData and read by SetToolTipActive to choose between the single-class and
	/// multi-class tooltip, so it is valid only after a fill.
	/// </summary>
	private bool _isMultiClassCharacter;

	#region Unity

    public void Start()
    {
        // A click anywhere on the dialog's own object closes it through OnWindowClick.
        Utility.BindOnClick(gameObject, OnWindowClick);
    }

    private void InitLayout(Layout layout)
    {
        // Every source panel, including the gacha-only badge, is hidden first, so a reused dialog
        // never shows a panel left over from an earlier fill.
        Accessor.Item.SetActive(false);
        Accessor.Friend.SetActive(false);
        Accessor.CardBook.SetActive(false);
        Accessor.Character.SetActive(false);
		Accessor.HallOfFame.SetActive(false);
        Accessor.SoulStone.SetActive(false);
        Accessor.GachaOnly.SetActive(false);

        switch (layout)
        {
		case Layout.Item:
            {
                Accessor.Item.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, 23);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -68);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 175);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 175);
                break;
            }
		// The Friend panel moves each shared block down by 39 compared with the other layouts: the
		// stat block goes from y 23 to -16, the leader block from -68 to -107, and the skill and
		// description blocks from 175 to 136.
		case Layout.Friend:
            {
                Accessor.Friend.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, -16);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -107);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 136);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 136);
                break;
            }
		case Layout.CardBook:
            {
                Accessor.CardBook.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, 23);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -68);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 175);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 175);
                break;
            }
		case Layout.Character:
            {
                Accessor.Character.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, 23);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -68);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 175);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 175);
                break;
            }
		case Layout.HallOfFame:
            {
                Accessor.HallOfFame.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, 23);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -68);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 175);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 175);
                break;
            }
		case Layout.SoulStone:
            {
                Accessor.SoulStone.SetActive(true);
                Utility.SetLocalPositionXY(Accessor.Base_Stat.transform, 112, 23);
                Utility.SetLocalPositionXY(Accessor.Base_LeaderEffect.transform, 0, -68);
                Utility.SetLocalPositionXY(Accessor.Base_ActiveSkill.transform, 222, 175);
                Utility.SetLocalPositionXY(Accessor.Base_Description.transform, 0, 175);
                break;
            }
        }

		// The web board button follows a rule flag, whatever the layout.
		Accessor.Base_WebBoardButton.gameObject.SetActive(GameRule.Data.EnableCharacterWebBoard);
    }

	private void InitItem(UserItem c)
    {
		InitItem(c.GetDescriptor(), c.Level, c.PowerLevel, c.AwakeningData);
    }

	/// <summary>
	/// The steps are independent fills of separate blocks, but InitTooltipData must run before any
	/// tooltip toggle, because it sets the multi-class flag.
	/// </summary>
	private void InitItem(Character cd, short level, int powerLevel, int awakeningData)
    {
		// 캐릭터 기본 정보
        InitCharacterData(cd, level, powerLevel, awakeningData);
		// 전환 리더 스킬 정보
        InitLeaderSkillData(cd, awakeningData);
		// 액티브 스킬 정보
		InitActiveSkillDataOrDescription(cd);
        // 툴팁 데이터
        InitTooltipData(cd, powerLevel);
		// 각성 스킬 데이터
		InitAwakeningData(cd, awakeningData);
		// 캐릭터 classification 데이터
		InitTagData(cd);
    }

	private void InitCharacterData(Character cd, int level, int powerLevel, int awakeningData)
	{
		// 캐릭터 기본 정보
		Accessor.Portrait_Background.spriteName = string.Format("ElementBackground{0}", (int)cd.Element);
		var portrait = Accessor.Portrait_CharacterPortrait;
		// The callback runs once the portrait is loaded. The shadow width is 80 percent of the
		// animation's bound width, so a bound 200 wide gives a shadow 160 wide.
		portrait.SetCharacterAsync(cd.Id, p =>
		{
			p.PlayAnimation("Idle");
			Accessor.Portrait_CharacterShadow.width = (int)(p.Spine.GetBounds().size.x * 0.8);
		});

		Accessor.Base_Name.text = cd.Name;

		UiUtility.SetStarGradeInfoCenter(Accessor.Base_StarsRoot, Accessor.Base_StarImageTemplate.gameObject, cd.Grade, 42);

		Accessor.Base_Stat_Class_NameLabel.text = string.Format("{0} {1}", cd.Element.ToColoredLocaleString(), cd.GetClassString());
		Accessor.Base_Stat_Class_LevelLabel.text = Nls.Format("(직업Lv.{0})", cd.ShootingLevel);

		var rule = GameRule.Data;

		// The base attack power comes from a temporary UserItem built only for the rule lookup,
		// with the level raised to at least 1. The enhancement bonus is shown apart, as powerLevel
		// times PowerLevelFactor, so a power level of 3 with a factor of 10 shows "(+30)".
		var base_power_value = rule.GetBaseAttackPower(new UserItem(Clock.ServiceNow, cd.Id, 0, (short)Mathf.Max(1, level), 0, 0, 0, 0, awakeningData));
		var power_level_bonus = powerLevel * GameRule.Data.PowerLevelFactor;

		// The format puts in group separators and keeps at least one digit, so 12345 shows as
		// "12,345" and 0 as "0".
		Accessor.Base_Stat_Power_Value.text = string.Format("{0:#,###0}", base_power_value);
		Accessor.Base_Stat_Power_ValuePlus.text = string.Format("(+{0:#,###0})", power_level_bonus);

		// The gacha-only badge shows only when the character has a base character that the ruby
		// gacha can give and no stage gives it.
		Accessor.GachaOnly.gameObject.SetActive(cd.BaseCharacter != null && AcquisitionInfo.IsObtainableByRubyGacha(cd.BaseCharacter) && !AcquisitionInfo.GetObtainableStages(cd.BaseCharacter).Any());
	}

	private void InitLeaderSkillData(Character cd, int awakeningData)
    {
		LeaderSkillInfo.SetLeaderSkillItems(cd.GetLeaderSkillItems(awakeningData), true);
    }

	private void InitActiveSkillDataOrDescription(Character cd)
    {
		var active_skill = cd.ActiveSkill;
		// The description block replaces the skill block only when there is no active skill and a
		// description exists. In every other case the skill block stays visible, even when there
		// is nothing to put in it.
		var need_to_show_description = cd.ActiveSkill == null && cd.Description != null;
		var need_to_show_active_skill = !need_to_show_description;

		Accessor.Base_ActiveSkill.SetActive(need_to_show_active_skill);
		Accessor.Base_Description.SetActive(need_to_show_description);

		if (active_skill != null)
        {
			StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(Accessor.Base_ActiveSkill_Icon, string.Format("SkillIcon/{0}", active_skill.Id), true));

			Accessor.Base_ActiveSkill_Name.text = active_skill.Name;

			// The skill description is a format string filled with the skill's parameter bases,
			// followed by the cooldown text. If formatting throws, the exception message is shown
			// in the label and logged as a warning instead of breaking the dialog.
			try
			{
				var paramv = active_skill.ParameterBases.Cast<object>().ToArray();
				var skill_cooldown = 
					active_skill.InitialCoolDownActivated
						? Nls.Format("이니셜쿨타임 {0}초", active_skill.BaseCoolDown)
						: Nls.Format("쿨타임 {0}초", active_skill.BaseCoolDown);
				Accessor.Base_ActiveSkill_ToolTip_Label.text = string.Format(active_skill.Description, paramv) + " " + string.Format("({0})", skill_cooldown);
			}
			catch (Exception ex)
			{
                Accessor.Base_ActiveSkill_ToolTip_Label.text = ex.Message;
				G.Logger.Warn(ex.ToString());
			}

			// This try is kept apart so that a failure in the parameter text does not stop the
			// tooltip above from being filled, and the other way round.
			try
			{
				Accessor.Base_ActiveSkill_Desc.text = active_skill.GetColoredParameterDescription();
			}
			catch (Exception ex)
			{
				Accessor.Base_ActiveSkill_Desc.text = ex.Message;
				G.Logger.Warn(ex.ToString());
			}

			// The skill tooltip background is 104 high and the no-skill tooltip 54, matching how
			// much text each holds.
			Accessor.Base_ActiveSkill_ToolTip_Background.height = 104;
        }
		else if (need_to_show_description)
		{
			Accessor.Base_Description_Label.text = cd.Description;
		}
        else
        {
            // This branch covers a character with neither an active skill nor a description: the
            // skill block shows placeholder text and an empty icon.
            Accessor.Base_ActiveSkill_Icon.mainTexture = null;
            Accessor.Base_ActiveSkill_Name.text = Nls.Str("없음");
            Accessor.Base_ActiveSkill_Desc.text = string.Empty;
            Accessor.Base_ActiveSkill_ToolTip_Label.text = Nls.Str("보유한 스킬이 없습니다.");
            Accessor.Base_ActiveSkill_ToolTip_Background.height = 54;
        }
    }

    private void InitTooltipData(Character cd, int powerLevel)
    {
        var shootingSkill = cd.ShootingSkill;
        var subShootingSkill = cd.SubShootingSkill;
        // A character counts as multi-class only when both the main and the sub shooting skill
        // exist. The multi-class tooltip then lists both descriptions under a shared heading line.
        _isMultiClassCharacter = shootingSkill != null && subShootingSkill != null;

        if (_isMultiClassCharacter)
        {
            Accessor.Base_Stat_Class_MultiClassToolTip_Label.text = Nls.Str("[상황에 따라 적절한 공격을 사용]") + "\n" +
				shootingSkill.Description + "\n" +
				subShootingSkill.Description;
		}
        else
        {
            Accessor.Base_Stat_Class_ToolTip_Label.text = shootingSkill != null ? shootingSkill.Description : Nls.Str("없음");
		}

        Accessor.Base_Stat_Power_ToolTip_Label.text = Nls.Format("공격력 강화 +{0}", powerLevel);
    }

	private void InitAwakeningData(Character cd, int awakeningData)
	{
		// Material characters have no awakening section, so it is hidden and neither the slots nor
		// the tooltip list are built.
		if (cd.IsMaterial)
		{
			Accessor.Base_AwakeningSkill.SetActive(false);
			return;
		}

		Accessor.Base_AwakeningSkill.SetActive(true);
		// A fresh list is made on each fill. OnHide destroys the slot objects that the old list
		// pointed to.
		_awakeningToolTips = new List<GameObject>();

		for (int i = 0; i < GameRule.Data.CharacterAwakeningSlotMaxCount; ++i)
		{
			// Awakening slots are read with 1-based indexes, while the layout below uses the
			// 0-based loop index.
			int slotIndex = i + 1;
			int awakeningId = GameRule.Data.GetAwakeningId(awakeningData, slotIndex);
			Awakening awakeningObj = Awakening.Table.TryGet(awakeningId);

			var slotInstance = NGUITools.AddChild(Accessor.Base_AwakeningSkill_Slots, Accessor.Base_AwakeningSkill_SlotTemplate.gameObject);
			slotInstance.SetActive(true);
			// The slots stack downward 67 apart from y -39, so slots 0, 1 and 2 sit at -39, -106
			// and -173.
			slotInstance.transform.localPosition = new Vector3(0, -39 - (67 * i), 0);

			CharacterDetailDialogAwakeningSkillSlotAccessor slot = slotInstance.GetComponent<CharacterDetailDialogAwakeningSkillSlotAccessor>();

			// Only slots with a known awakening get a tooltip registered. An empty or unknown slot
			// shows the icon numbered 0 and has no tooltip to toggle.
			if (awakeningObj != null)
			{
				slot.Icon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awakeningObj.Id);
				slot.ToolTip_Label.text = string.Format("[{0}] {1}\n{2}", awakeningObj.Grade.ToLocaleString(), awakeningObj.Name, awakeningObj.GetEffectString());

				_awakeningToolTips.Add(slot.ToolTip);
			}
			else
			{
				slot.Icon.spriteName = "AwakeningSkill_Icon_0";
			}
		}

	}

	private void InitTagData(Character cd)
	{
		// Tags appear only when the build target is empty or one of two named targets, and only
		// when the character has tags.
		var shows_tags =
			BuildSetting.Target == string.Empty ||
			BuildSetting.Target == "Hot" ||
			BuildSetting.Target == "Daily";

		if (shows_tags && cd.Tags != null)
		{
			// Each tag passes through Nls.Str before the tags are joined with " | ".
			var labels = cd.Tags.Select(t => Nls.Str(t)).ToArray();
			Accessor.Base_Tag.gameObject.SetActive(true);
			Accessor.Base_Tag.text = string.Join(" | ", labels);
		}
		else
		{
			// This path only clears the text and leaves the tag object's active state as it was.
			Accessor.Base_Tag.text = string.Empty;
		}
	}

	#endregion

	#region Item

	public void SetItem(UserItem c, int itemId)
	{
		_itemId = itemId;
		_characterId = c.CharacterId;

        var cd = c.GetDescriptor();

        InitLayout(Layout.Item);
		InitItem(c);

		// The own count is the number of items in the user's collection that share this character
		// id, the shown item included.
		Accessor.Item_OwnCountNumber.text = string.Format("{0}", G.Uc.Items.Count(i => i.Value.CharacterId == cd.Id));

		// 레벨, 경험치
		Accessor.Item_Level_Label.text = string.Format("Lv. {0}", c.Level);
		Accessor.Item_Level_MaxLabel.text = string.Format("/{0}", c.MaxLevel);
        UiUtility.SetItemExpInfo(c, Accessor.Item_Level_ExpBar, Accessor.Item_Level_ExpLabel, false);

		// 트랜센드
		Accessor.Item_Transcend_CountLabel.text = string.Format("{0}", c.Transcendence);

        // 좋아요
		Accessor.Item_Favorite.SetActive(c.IsProtected);
		Accessor.Item_FavoriteButton_Label.text = c.IsProtected ? Nls.Str("좋아요 해제") : Nls.Str("좋아요");

		// 팀에 포함되었는지 확인하고 표시
		RefreshTeam();
	}

	public void SetCharacter(int characterId, short level, int exp, short powerLevel, byte transcendence, int awakeningData)
	{
		_characterId = characterId;

		var cd = Character.Table[characterId];

		InitLayout(Layout.Character);
		InitItem(cd, level, powerLevel, awakeningData);

		// 레벨, 경험치
		Accessor.Character_Level_Label.text = string.Format("Lv. {0}", level);
		Accessor.Character_Level_MaxLabel.text = string.Format("/{0}", cd.MaxLevel);

		// 트랜센드
		Accessor.Character_Transcend_CountLabel.text = Convert.ToString(transcendence);

		// 경험치
		if (level < cd.MaxLevel)
		{
			int maxExp = GameRule.Data.GetCharacterLevelExp(cd.ExpTableId, level);
			Accessor.Character_Level_ExpLabel.text = string.Format("{0}/{1}", exp, maxExp);
			Accessor.Character_Level_ExpBar.value = ((float)exp / (float)maxExp);
		}
		else
		{
			Accessor.Character_Level_ExpLabel.text = "MAX";
			Accessor.Character_Level_ExpBar.value = 1.0f;
		}
	}

	public void SetCardBook(int characterId, int exp = 0, short powerLevel = 0, int awakeningData = 0)
	{
		_characterId = characterId;

		var cd = Character.Table[characterId];

        InitLayout(Layout.CardBook);
        // Card book entries are always shown at level 1.
        InitItem(cd, 1, powerLevel, awakeningData);

		// 레벨
		Accessor.CardBook_Level.text = string.Format("Lv. {0}", 1);
		Accessor.CardBook_MaxLabel.text = string.Format("/{0}", cd.MaxLevel);
	}

	public void SetHallOfFame(int characterId, short level, short powerLevel, byte transcendence, int awakeningData)
    {
		_characterId = characterId;

		var cd = Character.Table[characterId];

        InitLayout(Layout.HallOfFame);
        InitItem(cd, level, powerLevel, awakeningData);

		// 레벨
		Accessor.HallOfFame_Level.text = string.Format("Lv. {0}", level);
		// The hall of fame cap adds TranscendenceLevelFactor for each transcendence, so a max
		// level of 60 with 2 transcendences and a factor of 5 shows "/70".
		Accessor.HallOfFame_MaxLabel.text = string.Format("/{0}", cd.MaxLevel + transcendence * GameRule.Data.TranscendenceLevelFactor);

		// 트랜센드
		Accessor.HallOfFame_Transcend_CountLabel.text = string.Format("{0}", transcendence);
	}

	#endregion

	#region Friend

    public void SetFriend(int friendUid)
    {
		var fi = G.UserDigestCache.Get(friendUid);
		// An id that is not in the digest cache returns without filling anything.
		if (fi == null)
        {
            return;
        }

        SetFriend(fi, false);
    }

    /// <summary>
    /// useSecondaryItem picks the friend's secondary character instead of the main one. The level
    /// cap comes from the item itself here, while the team-member overload computes it from the
    /// table and transcendence.
    /// </summary>
    public void SetFriend(UserDigestData fi, bool useSecondaryItem = false)
    {
        var c = useSecondaryItem ? fi.SecondaryItem : fi.MainItem;
        _characterId = c.CharacterId;

		InitLayout(Layout.Friend);
        InitItem(c);

		// _userId must be set before SetFriendDescription, because UpdateGroupState, which it
		// calls, reads it.
		_userId = fi.Uid;

		SetFriendDescription(fi, c.Level, c.MaxLevel, c.Transcendence);
	}

	public void SetFriend(UserDigestData fi, UserVisitData.Team.Character character)
	{
		_characterId = character.CharacterId;

		var cd = Character.Table[_characterId];

        InitLayout(Layout.Friend);
        InitItem(cd, character.Level, character.PowerLevel, character.AwakeningData);

		_userId = fi.Uid;

		SetFriendDescription(fi, character.Level, cd.MaxLevel + character.Transcendence * GameRule.Data.TranscendenceLevelFactor, character.Transcendence);
	}

	private void SetFriendDescription(UserDigestData fi, int level, int maxLevel, int transcendence)
	{
		// 캐릭터 레벨과 트랜센
		Accessor.Friend_Level_Level.text = string.Format("Lv. {0}", level);
		Accessor.Friend_Level_MaxLabel.text = string.Format("/{0}", maxLevel);
		Accessor.Friend_Transcend_CountLabel.text = string.Format("{0}", transcendence);

		Accessor.Friend_NameLabel.text = fi.Name;
		Accessor.Friend_RankLabel.text = string.Format("{0}", fi.Rank);

		// The last-seen label is visible only for users in the player's friend list, and it is
		// left empty when the last online time fails the year check.
		Accessor.Friend_LastTimeLabel.gameObject.SetActive(G.Uc.Friends.ContainsKey(fi.Uid));
		Accessor.Friend_LastTimeLabel.text = fi.LastOnlineTime.Year > 2000 ? DateTimeFormat.GetAgoString(fi.LastOnlineTime, Clock.ServiceNow) : string.Empty;

		// An empty or null comment falls back to the initial comment from the game rules.
		if (string.IsNullOrEmpty(fi.Comment))
		{
			Accessor.Friend_CommentLabel.text = GameRule.Data.CommentInitial;
		}
		else
		{
			UiUtility.SetClampedLabel(Accessor.Friend_CommentLabel, fi.Comment);
		}

		Accessor.Friend_ProfileTexture.GetComponent<WebTexture>().Url = fi.PhotoUrl;

		// The visit button shows only when a TopBar object with a PageNavigator is found beside
		// the dialog root and the current page is not "Visit".
		bool showVisitBtn = false;
		Transform tob = G.UiManager.DialogRoot.transform.parent.FindChild("TopBar");
		if (tob != null)
		{
			PageNavigator pn = tob.GetComponent<PageNavigator>();
			if (pn != null && pn.CurrentPageName != "Visit")
			{
				showVisitBtn = true;
			}
		}
		Accessor.Friend_VisitButton.gameObject.SetActive(showVisitBtn);

		UpdateGroupState();
	}
	#endregion

	#region SoulStone

	public void SetSoulStone(int soulStoneId)
    {
        // _itemId holds the soul stone id here, and OnCraftButtonClick passes it on.
        _characterId = EidHelper.GetCharacterIdFromSoulStoneId(soulStoneId);
        _itemId = soulStoneId;

        var cd = Character.Table[_characterId];
        var soulStone = SoulStone.Table[soulStoneId];
        UserSoulStone userSoulStone;

        // If the user owns none of this soul stone, the count shows 0 and the craft button is
        // disabled.
        G.Uc.SoulStones.TryGetValue(soulStoneId, out userSoulStone);

        InitLayout(Layout.SoulStone);
        InitItem(cd, 1, 0, 0);

        var count = userSoulStone != null ? userSoulStone.Count : (short)0;
        Accessor.SoulStone_Count_Label.text = string.Format("{0} /", count);
        Accessor.SoulStone_Count_RequireLabel.text = string.Format("{0}", soulStone.Required);
        UiUtility.SetButtonEnable(Accessor.SoulStone_CraftButton.gameObject, userSoulStone != null);
    }

	#endregion

	private void UpdateGroupState()
	{
		// Group membership is checked by the user id being a key of the player's friend
		// dictionary. For a non-member the add button is enabled only when the send request check
		// returns SUCCESS.
		var isFriend = G.Uc.Friends.Any(x => x.Key == _userId);
		Accessor.Friend_GroupMark.SetActive(isFriend);
		Accessor.Friend_GroupRemoveButton.gameObject.SetActive(isFriend);
		Accessor.Friend_GroupAddButton.gameObject.SetActive(!isFriend);

		if (isFriend == false)
		{
			UiUtility.SetButtonEnable(Accessor.Friend_GroupAddButton.gameObject, FriendTaskProcessor.CheckSendRequest(_userId, FriendRequestType.Group) == ResultCode.SUCCESS);
		}
	}

	private void SetToolTipActive(bool isActive)
    {
        Accessor.Base_ActiveSkill_ToolTip.SetActive(isActive);
        Accessor.Base_Stat_Class_ToolTip.SetActive(isActive && !_isMultiClassCharacter);
        Accessor.Base_Stat_Class_MultiClassToolTip.SetActive(isActive && _isMultiClassCharacter);
        Accessor.Base_Stat_Power_ToolTip.SetActive(isActive);

		// Awakening tooltips are toggled only when the section is active, since a material
		// character has no slots built.
		if (Accessor.Base_AwakeningSkill.activeSelf)
		{
			foreach (var slotTooltip in _awakeningToolTips)
				slotTooltip.SetActive(isActive);
		}
    }

    #region UiEvent

	public void OnEvolveInfoClick()
	{
		int characterId = 0;
		// The character id comes first, then the character of the stored item, and if neither is
		// set a warning is shown instead.
		if (_characterId != -1)
			characterId = _characterId;
		else if (_itemId != -1)
			characterId = G.Uc.GetItem(_itemId).CharacterId;
		else
		{
			UiMessageBox.ShowMessageBox(Nls.Str("캐릭터를 찾을 수 없습니다."), Nls.Str("경고"));
			return;
		}

		// The evolution dialog opens only if the character has an evolution source or an evolution
		// target.
		if (Character.Table[characterId].EvolutionSource == null && Character.Table[characterId].EvolutionTarget == null)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("진화 정보를 찾을 수 없습니다."), Nls.Str("진화"));
			return;
		}

		var arg = new EvolveInfoDialog.Argument();
		arg.CharacterId = characterId;
		G.UiManager.ShowModalRoot<EvolveInfoDialog>(arg, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnFavoriteClick()
    {
        if (_itemId == -1)
        {
            return;
        }

        // The toggled protect flag updates the labels at once, and the coroutine then sends the
        // new flag for this item.
        var c = G.Uc.Items[_itemId];
        c = c.SetProtected(!c.IsProtected);
		Accessor.Item_Favorite.SetActive(c.IsProtected);
		Accessor.Item_FavoriteButton_Label.text = c.IsProtected ? Nls.Str("좋아요 해제") : Nls.Str("좋아요");

        StartCoroutine(CharacterTaskProcessor.ProcessSetItemFlag(c.Flag, _itemId));
    }

	public void OnRewardStageClick()
	{
		MaterialInfoDialog.Show(_characterId);
	}

	public void OnWebBoardClick()
	{
		if (GameRule.Data.EnableCharacterWebBoard)
			CharacterWebBoardDialog.Show(_characterId);
	}

	public void OnTranscendMaterialClick()
	{
		TranscendMaterialInfoDialog.Show(_characterId);
	}

	public void OnVisitButtonClick()
	{
		// The dialog closes first. The visit starts only when the active page is not already
		// "Visit".
		Hide(null);

		if (G.ActivePageNavigator.CurrentPageName != "Visit")
		{
			FriendTaskProcessor.VisitFriend(_userId);
		}
	}

	public void OnGroupRemoveClick()
	{
		OnGroupRemoveButtonClick(_userId);
	}

	public void OnGroupAddClick()
	{
		OnGroupAddButtonClick(_userId);
	}

	private void OnGroupRemoveButtonClick(int uid)
	{
		// Removing from the group is allowed only on the "Plaza" page and never for NPC user ids.
		if (G.ActivePageNavigator.CurrentPageName != "Plaza")
		{
			UiMessageBox.ShowMessageBox(Nls.Str("절친메뉴 에서만 삭제 가능합니다"), Nls.Str("절친 삭제"));
			return;
		}

		if (Npc.IsNpcUid(uid))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("NPC 는 삭제할 수 없습니다."), Nls.Str("절친 삭제"));
			return;
		}

		StartCoroutine(ProcessGroupRemove(uid));
	}

	private IEnumerator ProcessGroupRemove(int uid)
	{
		var data = G.UserDigestCache.Get(uid);
		var dlg = UiMessageBox.ShowQuestionBox(
			Nls.Format("{0} 님을\n절친에서 삭제하시겠습니까?", data.Name) + "\n" +
			Nls.Str("친구목록에서는 삭제되지 않습니다.") + "\n\n" +
			Nls.Format("(절친은 일일 {0}회만 삭제 가능합니다.)", GameRule.Data.GroupDeleteMaxCountInDay), 
			Nls.Str("절친 삭제"), 
			UiMessageBox.QuestionType.YesNo);
		// The coroutine waits for the confirmation box to close. A No answer ends it without
		// removing anything.
		yield return StartCoroutine(dlg.WaitForHide());
		if ((int)dlg.ReturnValue == (int)UiMessageBox.QuestionResult.No)
			yield break;

		// A shared raid in either direction asks for a second confirmation before the removal
		// request.
		if (FriendTaskProcessor.IsFriendParticipatedInUserRaid(uid) || FriendTaskProcessor.IsUserParticipatedInFriendRaid(uid))
		{
			var dlg2 = UiMessageBox.ShowQuestionBox(Nls.Str("함께 진행중인 레이드가 있습니다.") + "\n" + Nls.Str("정말 삭제하시겠습니까?") + "\n\n" + Nls.Str("(삭제 시 친구 레이드 입장이 불가하고,\n토벌보상을 수령할 수 없습니다.)"), Nls.Str("경고"), UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg2.WaitForHide());
			if (dlg2.ReturnValue != null && (int)dlg2.ReturnValue == (int)UiMessageBox.QuestionResult.No)
				yield break;
		}

		// The success message and the button refresh happen only when the removal coroutine
		// reports success.
		StartCoroutine(FriendTaskProcessor.ProcessDeleteGroup(uid, ok => {
			if (ok)
			{
                UiMessageBox.ShowMessageBox(Nls.Str("절친을 삭제했습니다."), Nls.Str("절친 삭제"));
				UpdateGroupState();
			}
		}));
	}

	private void OnGroupAddButtonClick(int uid)
	{
		var data = G.UserDigestCache.Get(uid);
		// The group buttons refresh only when the request callback reports success.
		FriendTaskProcessor.SendRequest(uid, data.Name, FriendRequestType.Group, ret => {
			if (ret)
			{
				UpdateGroupState();
			}
		});
	}

	public void OnInfoButtonClick()
    {
        // The active skill tooltip's current state stands for all tooltips, so one click shows or
        // hides them together.
        var isActive = !Accessor.Base_ActiveSkill_ToolTip.activeSelf;
        SetToolTipActive(isActive);
    }

    public void OnCraftButtonClick()
    {
        StartCoroutine(CharacterTaskProcessor.ProcessCraft(_itemId, () =>
        {
            Hide(null);
        }));
    }

    /// <summary>
    /// Declared with new to hide the base member, and closes the dialog with a null argument.
    /// </summary>
    public new void OnWindowClick(GameObject sender)
    {
        Hide(null);
    }

	private void RefreshTeam()
	{
		// teamTabId walks one child of Item_Teams per normal team in enumeration order.
		// teamLayoutId counts only the teams that contain the item, so visible markers pack left
		// from x 74 in steps of 66: 74, 140, 206.
		int teamTabId = 0;
		int teamLayoutId = 0;
		foreach (var t in G.Uc.GetNormalTeams())
		{
			var team = Accessor.Item_Teams.transform.GetChild(teamTabId);
			teamTabId++;
			if (t.Value.Members.Any(member => member == _itemId))
			{
				team.gameObject.SetActive(true);
				Utility.SetLocalPositionX(team.transform, 74 + 66 * teamLayoutId);
				teamLayoutId++;
			}
			else
			{
				team.gameObject.SetActive(false);
			}
		}
		// The child after the last normal team is the endless marker. It sits 80 to the right of
		// where the last visible normal marker was placed, so after two visible markers it goes at
		// 74 + 66 + 80 = 220.
		var endless_members = G.Uc.GetEndlessTeams().Select(t => t.Value.Members).SelectMany(m => m);
		if (endless_members.Any(m => m == _itemId))
		{
			var team = Accessor.Item_Teams.transform.GetChild(teamTabId);
			Utility.SetLocalPositionX(team.transform, 74 + 66 * (teamLayoutId - 1) + 80);
			team.gameObject.SetActive(true);
		}
		else
		{
			var team = Accessor.Item_Teams.transform.GetChild(teamTabId);
			team.gameObject.SetActive(false);
		}
	}

	#endregion

	public override void OnHide()
    {
        base.OnHide();

        // Tooltips are switched off before the list is cleared, so the awakening tooltips still in
        // the list are hidden as well.
        SetToolTipActive(false);

		if (Accessor.Base_AwakeningSkill.activeSelf)
        {
			_awakeningToolTips.Clear();
        }

		// Destroying the slot children lets the next InitAwakeningData build its slots again
		// without duplicates.
		Utility.DestroyChildAll(Accessor.Base_AwakeningSkill_Slots);
    }

	public static void ItemBoundDetailDialogHandler(GameObject sender)
	{
		// Each static handler reads the parameter bound to the clicked object, opens the dialog
		// behind a black curtain and fills it only when the UI manager returned a handle.
		var itemId = Utility.GetBoundParameter<int>(sender);

		var handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		if (handle != null)
			((CharacterDetailDialog)handle.Dialog).SetItem(G.Uc.GetItem(itemId), itemId);
	}

	public static void FriendBoundDetailDialogHandler(GameObject sender)
	{
		var userId = Utility.GetBoundParameter<int>(sender);

		var handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		if (handle != null)
			((CharacterDetailDialog)handle.Dialog).SetFriend(userId);
	}

	public static void FriendDataBoundDetailDialogHandler(GameObject sender)
	{
		// Here the bound parameter is a whole digest, so no cache lookup is needed, and the
		// friend's main character is shown.
		var fi = Utility.GetBoundParameter<UserDigestData>(sender);

		var handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		if (handle != null)
			((CharacterDetailDialog)handle.Dialog).SetFriend(fi, false);
	}
}
