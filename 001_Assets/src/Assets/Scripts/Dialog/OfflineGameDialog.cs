/*
 * Sets up and starts an offline game. Start loads game data and sound, fills the region list, and
 * clones five party rows from a template, each with a class list and a character list. Picking a
 * region fills the stage list, picking a stage stores _stageId, and picking a class fills that
 * row's character list from CharacterIdTable. OnStartButtonClick builds a new offline GameContext
 * from an optional preset party, optional endless teams and then the row choices, in that order,
 * and loads GameScene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using GameCommon.Data;
using UnityEngine;
using Core.Utility;

public class OfflineGameDialog : UiDialog
{
	/// <summary>
	/// Holds four character ids per row. The row is picked by the position of the selected class in
	/// a party row's class list, so there is one row for each of the five class entries. Every id
	/// is looked up in Character.Table.
	/// </summary>
	private static readonly int[][] CharacterIdTable = {
		new [] {10000321, 10000331, 10000341, 10003121}, 
		new [] {10000221, 10000231, 10000241, 10003421},
		new [] {10000521, 10000531, 10000541, 10003221},
		new [] {10000621, 10000631, 10000641, 10003321},
		new [] {10000122, 10000132, 10000142, 10003521}
	};

	public UIPopupList RegionList;
	public UIPopupList StageList;
	public GameObject Characters;
	public GameObject CharacterTemplate;
	public UIToggle PartyPresetToggle;
	public UIPopupList PartyPresetList;
	public UIToggle EndlessPartyToggle;

	/// <summary>
	/// Last stage id parsed from StageList; it stays 0 until a stage parses.
	/// </summary>
	private int _stageId;
	/// <summary>
	/// Parallel lists indexed by party row, 0 to 4.
	/// </summary>
	private readonly List<UIPopupList> _classLists = new List<UIPopupList>();
	private readonly List<UIPopupList> _kindLists = new List<UIPopupList>();

	protected void Start()
	{
		// 게임 데이터 초기화
		if (OfflineHelper.LoadGameData(null))
		{
			G.Logger.Info("GameSettings Loaded");
		}

		// 사운드 데이터 초기화
		OfflineHelper.LoadSound();

		// 지역 데이터 초기화 
		RegionList.items.Clear();
        // The two special regions come first. The loop skips 209900 so that region is listed only
        // once.
        RegionList.items.Add(string.Format("{0}: {1}", 209900, Nls.Str("테스트")));
        RegionList.items.Add(string.Format("{0}: {1}", 209100, Nls.Str("엔드리스")));
		foreach (var entry in Region.Table.Values)
		{
		    // use test region in special way
            if (entry.Id == 209900)
                continue;

			RegionList.items.Add(string.Format("{0}: {1}", entry.Id, entry.Name));
		}
		RegionList.value = RegionList.items[0];

		// 파티원 클래스 선택 리스트 데이터 초기화
		var classSelectList = Utility.FindChildComponent<UIPopupList>(CharacterTemplate, "ClassList");
		classSelectList.items.Clear();
		for (int i = 1; i <= 5; i++)
		{
			// Casts 1 to 5 to CharacterClass, which gives list positions 0 to 4 that match the
			// CharacterIdTable rows.
			classSelectList.items.Add(((CharacterClass)i).ToLocaleString());
		}
		classSelectList.value = classSelectList.items[0];

		// 파티원 캐릭터 선택 리스트 데이터 초기화
		var kindSelectList = Utility.FindChildComponent<UIPopupList>(CharacterTemplate, "KindList");
		kindSelectList.items.Clear();
		kindSelectList.value = "1";

		for (int index = 0; index < 5; index++)
		{
			var characterItem = NGUITools.AddChild(Characters, CharacterTemplate);
			characterItem.SetActive(true);
			// Rows are spaced 70 units downward, so row 4 sits at y = -280.
			characterItem.transform.localPosition = new Vector3(0, index * -70, 0);

			// A for loop variable is shared by the closures. Without this copy, every handler
			// would see the final value 5.
			var senderIndex = index;
			var classList = Utility.FindChildComponent<UIPopupList>(characterItem, "ClassList");
			var kindList = Utility.FindChildComponent<UIPopupList>(characterItem, "KindList");

			// 클래스 선택시 캐릭터 선택 리스트 갱신
			classList.onChange.Add(new EventDelegate(() =>
			{
				OnCharacterClassListChange(senderIndex);
			}));

			// 캐릭터 선택시 파라미터 갱신
			kindList.onChange.Add(new EventDelegate(() => {
				OnCharacterKindListChange(senderIndex);
			}));

			_classLists.Add(classList);
			_kindLists.Add(kindList);
		}

		for (int i = 0; i < 5; i++)
		{
			// Row i starts on class entry i, so the five rows begin with five different classes.
			_classLists[i].value = _classLists[i].items[i];
		}
		CharacterTemplate.SetActive(false);

        // 파티 프리셋 초기화
        PartyPresetList.items.Clear();
        for (int i = 0; i < TestPartyDescriptor.TestMembersList.Length; i++)
		{
		    // One entry per preset, labelled by its index.
		    PartyPresetList.items.Add(string.Format("{0}", i));
		}
        RegionList.value = RegionList.items[0];
    }

	public override void OnShow(object param)
	{
	}

	public void OnRegionListChange()
	{
		// 맵 선택 리스트 타입 갱신
		var index = RegionList.value.IndexOf(':');
		if (index == -1)
			return;


		StageList.items.Clear();

		// For example, "209100: name" has ':' at index 6, and the text before it parses to 209100.
		// Values without ':' are ignored.
		var regionId = int.Parse(RegionList.value.Substring(0, index));
		foreach (var stage in Region.Table[regionId].Stages)
		{
			StageList.items.Add(stage.Id.ToString());
		}

		if (StageList.items.Count > 0)
		{
			StageList.value = StageList.items[0];
		}
	}

	public void OnStageListChange()
	{
		var stageId = 0;
		// A value that does not parse leaves the previous _stageId in place.
		if (int.TryParse(StageList.value, out stageId))
		{
			_stageId = stageId;
		}
	}

	void OnCharacterClassListChange(int senderIndex)
	{
		// The position of the chosen class picks the table row; the third entry gives row 2. Each
		// entry is written as "id: name" so that OnStartButtonClick can parse the id.
		var index = _classLists[senderIndex].items.IndexOf(_classLists[senderIndex].value);
		if (index == -1)
			return;


		_kindLists[senderIndex].items.Clear();

		foreach (var id in CharacterIdTable[index])
		{
			_kindLists[senderIndex].items.Add(string.Format("{0}: {1}", id, Character.Table[id].Name));
		}

		_kindLists[senderIndex].value = _kindLists[senderIndex].items[0];
	}

	void OnCharacterKindListChange(int senderIndex)
	{
	}

	public void OnStartButtonClick()
	{
		// 변수 초기화
		OfflineHelper.Init();
		G.GameContext = new GameContext();
		G.GameContext.OfflineGameMode = true;
		G.GameContext.StageId = _stageId;
		G.GameContext.TankId = GameRule.Data.TankInitial;
		// All slots start null and stay null unless a preset or a party row fills them.
		G.GameContext.Members = new GameContext.Member[5];
		// 선택한 파티원을 로딩
        if (TestPartyDescriptor.TestMembersList != null && 
            PartyPresetToggle.value &&
            TestPartyDescriptor.TestMembersList.ElementAtOrDefault(Convert.ToInt32(PartyPresetList.value)) != null)
        {
            // Reached only when the preset toggle is on and the selected preset index exists.
            var testMembersList = TestPartyDescriptor.TestMembersList.ElementAt(Convert.ToInt32(PartyPresetList.value));
            // Fills every slot with an empty member first, so a preset with fewer than five
            // members still leaves all slots set.
            for (var i = 0; i < G.GameContext.Members.Length; ++i)
			{
				G.GameContext.Members[i] = new GameContext.Member();
			}

            for (var i = 0; i < testMembersList.Length; ++i)
            {
                G.GameContext.Members[i] = new GameContext.Member
                                           {
                                               CharacterId = testMembersList[i].CharacterId,
                                               Level = testMembersList[i].Level,
                                               PowerLevel = testMembersList[i].PowerLevel,
                                               InventoryItemId = (i == 4) ? 0:1,
                                               SkillId = testMembersList[i].SkillId
                                           };
            }
        }

		// Builds up to six teams from presets 2 to 7, with TeamId 1 to 6. A preset index that does
		// not exist adds no team.
		if (EndlessPartyToggle.value)
		{
			// 엔드리스 파티 설정 (2번째 ~ 7번째 파티 인덱스에 설정)
			G.GameContext.EndlessModeTeams = new List<GameContext.Team>();
			for (var i = 0; i < 6; ++i)
			{
				var testMemberList = TestPartyDescriptor.TestMembersList.ElementAtOrDefault(i + 2);
				if (testMemberList != null)
				{
                    G.GameContext.EndlessModeTeams.Add(new GameContext.Team { TeamId = i + 1, Members = new GameContext.Member[5] });
					for (var j = 0; j < testMemberList.Length; ++j)
					{
						G.GameContext.EndlessModeTeams[i][j] = new GameContext.Member
						                                       {
							                                       CharacterId = testMemberList[j].CharacterId,
							                                       Level = testMemberList[j].Level,
							                                       PowerLevel = testMemberList[j].PowerLevel,
							                                       InventoryItemId = (j == 4) ? 0:1,
							                                       SkillId = testMemberList[j].SkillId
						                                       };
					}
					// Pads the team to five slots with empty members.
					for (var j = testMemberList.Length; j < 5; ++j)
					{
						G.GameContext.EndlessModeTeams[i][j] = new GameContext.Member();
					}
				}
			}
		}
		// 파티원 교체
		for (int i = 0; i < 5; ++i)
		{
			// A party row's choice replaces whatever the preset put in that slot. A row whose
			// value has no ':' keeps the preset member, or null.
			var index = _kindLists[i].value.IndexOf(':');
			if (index == -1) continue;

			var characterId = int.Parse(_kindLists[i].value.Substring(0, index));
			var character = Character.Table[characterId];
			// Row picks always start at level 1 with power 0 and the character's active skill.
			G.GameContext.Members[i] = new GameContext.Member
			{
				CharacterId = characterId,
				Level = 1,
				SkillId = character.ActiveSkillId,
				PowerLevel = 0
			};
		}

		Application.LoadLevel("GameScene");
	}
}
