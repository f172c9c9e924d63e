/*
 * Holds per-session state that is shared between scenes: return-screen details, the current stage
 * and region, one-shot dialog and event flags, cached rewards and scores, and per-stage defeat
 * counts. The team choice is kept in two slots, normal and endless, and each slot is saved to
 * PlayerPrefs under a key that includes G.Uid. TeamId points at the slot assigned most recently,
 * and it starts on the normal slot.
 */
using System;
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;

public class MainContext
{
	public enum ReturnModeType
	{
		None = 0,
		AdventureWorld = 1,
		AdventureStage = 2,
		AdventureTeam = 3,
		CharacterTeam = 4,
		Shop = 5,
		Gacha = 6,
		Evolve = 7,
		Raise = 8,
		Transcend = 9,
		FriendMate = 10,
		Tank = 11,
		FriendRaidList = 12,
		FriendRaidEntrance = 13,
		Endless = 14,
		AdventureRegion = 15, // back to the world map with the played stage's (event) region open
	}

	public ReturnModeType ReturnMode;
	public int? ReturnModeEvolvedItemId;
	public int? ReturnModeTeamItemId;
	public int? ReturnModeRaiseItemId;
	public int? ReturnModeTranscendItemId;
	public MainScene_Gacha.GachaPage ReturnModeGachaPageIndex;
	public GameCommon.Message.FriendRaidData ReturnModeFriendRaidInstance;
	public SaleStandType ReturnModeSaleStandType;

	private byte _teamId;
	private byte _normalTeamId;
	private byte _endlessTeamId;

	public int RegionId;
	public int StageId;
	public int LastPlayedStageId;
	public int FirstClearedStageId;

	public int IncomingFame;
	private Dictionary<int, int> _stageDefeatCount = new Dictionary<int, int>();
	public bool FestivalVisitTriggered;
	public bool FestivalCustomVisitTriggered;
	public bool FestivalNewUserSupportTriggered;
	public bool LeadToAuthTriggered;
	public bool ShowedDialogsAfterLogin;
	public short? LastRankUp;
	public int? LastClearedRegionId;
	public int? LastUnlockedStageId;
	public int LastGainDefeatRewardStamina;
	public bool LastGameDoneAndNeedToShowMessage;
	public bool LastGameDefeatedAndNeedToShowMessage;

	public Dictionary<AuthType, Goods> FirstSignInBonusList = new Dictionary<AuthType, Goods>();
	public Dictionary<int, Goods> FacebookFriendRewards = new Dictionary<int, Goods>();

	// regionId, maxScore;
	public Dictionary<int,int> RegionMaxScores = new Dictionary<int, int>();

	public DateTime LastCheckStaminaTime;
	public DateTime LastCheckRaidStaminaTime;
	public DateTime LastCheckDayChangeTime;

	public TutorialSequenceId TutorialSequenceId;
	public bool TutorialSuppressed;

	/// <summary>
	/// Reads both slots with defaults of 1 and 11 for a user who has no saved choice. The keys use
	/// G.Uid as it is at construction, so each user keeps separate selections.
	/// </summary>
	public MainContext()
	{
		_normalTeamId = (byte)PlayerPrefs.GetInt(string.Format("LastNormalTeamId_{0}", G.Uid), 1);
		_endlessTeamId = (byte)PlayerPrefs.GetInt(string.Format("LastEndlessTeamId_{0}", G.Uid), 11);
		_teamId = _normalTeamId;
	}

	public byte TeamId
	{
		get { return _teamId; }
		// GameRule.Data.IsNormalTeam picks the slot. A value it rejects updates only the current
		// team and the endless slot, then saves LastEndlessTeamId_, and leaves the normal slot
		// unchanged.
		set
		{
			if (GameRule.Data.IsNormalTeam(value))
			{
				_teamId = _normalTeamId = value;
				PlayerPrefs.SetInt(string.Format("LastNormalTeamId_{0}", G.Uid), _normalTeamId);
			}
			else
			{
				_teamId = _endlessTeamId = value;
				PlayerPrefs.SetInt(string.Format("LastEndlessTeamId_{0}", G.Uid), _endlessTeamId);
			}
		}
	}

	public byte NormalTeamId
	{
		get { return _normalTeamId; }
	}

	public byte EndlessTeamId
	{
		get { return _endlessTeamId; }
	}

	public int GetStageDefeatCount(int stageId)
	{
		int count;
		if (_stageDefeatCount.TryGetValue(stageId, out count))
		{
			return count;
		}
		return 0;
	}

	/// <summary>
	/// Creates the entry at 0 before incrementing, so the first defeat on a stage gives a count of
	/// 1.
	/// </summary>
	public void IncreaseStageDefeatCount(int stageId)
	{
		if (!_stageDefeatCount.ContainsKey(stageId))
		{
			_stageDefeatCount.Add(stageId, 0);
		}
		_stageDefeatCount[stageId]++;
	}

	/// <summary>
	/// Only existing entries are zeroed. An unknown stage stays absent, and GetStageDefeatCount
	/// reports it as 0 anyway.
	/// </summary>
	public void ResetStageDefeatCount(int stageId)
	{
		if (_stageDefeatCount.ContainsKey(stageId))
		{
			_stageDefeatCount[stageId] = 0;
		}
	}
}
