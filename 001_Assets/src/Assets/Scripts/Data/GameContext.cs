using System;
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using TemplateTable;

/// <summary>
/// 게임 시작 시 서버에서 받은 데이터들을 보관.
/// 전투가 종료되면 해당 인스턴스는 폐기됨.
/// </summary>
public class GameContext
{
	public Stage StageDesc;
	public int StageId
	{
		get { return StageDesc.Id; }
		set
		{
			var stageDesc = Stage.Table.TryGet(value);
			if (stageDesc == null)
			{
				G.Logger.ErrorFormat("해당 StageId의 Stage Data가 존재하지 않습니다, {0}", value);
				return;
			}
			StageDesc = stageDesc;
		}
	}
	public short TankLevel;
	public int UserLevel;

	// Tutorial 이후에 클리어했는가?
	// Start Tutorial 이후에 포기해도 값이 셋팅 된다.
	public bool StageCleared;

	// 튜토리얼 단계에서 배치한 무한 모드 팀
	public int TutorialEndlessTeamId;

	// 무한 모드 최고 돌파 층
	public int EndlessMaxDistance;

	// TankId가 변경되면 캐시 변경
	public int TankId
	{
		get { return Tank.Id; }
		set { Tank = Tank.Table[value]; }
	}

	public Tank Tank { get; private set; }

	// 기본 팀의 멤버 3명과 서포트 1명
	public Member[] Members;

	// 무한 모드 팀 2개
	public List<Team> EndlessModeTeams;
	public List<EndlessScore> EndlessUserRecords;

	// 파티 배치가 달라진 경우를 체크하는 값
	public int PartyOption;

	// 코플레이 타입
	public CoplayType CoplayType;

	// 코플레이 친구의 유저 식별 번호(CoplayType이 Normal일 때만 유효함)
	public int CoplayFriendUid;

	// 코플레이 친구가 2차 힘을 어떤 상태(장착 or 발현)로 선택했는지(CoplayType이 Coplay일 때만 유효함)
	public bool CoplayFriendSecondaryItem;

	// 코플레이 퀵 본쉬인지 여부
	public bool CoplayQuickBonus;

	// 스테미너 반감인지 여부 (이벤트에 따라)
	public bool IsStaminaDiscount;

	// 보상 최대치
	public int RewardMaxCount;

	// 일일 보스 지역 인덱스
	public int DailyElementIndex;

	// 일일 보스 개방 부속성 인덱스
	public int DailyElementSubIndex;

	// 광고로 연장 플레이 횟수
	public int GameContinueCount;

	public int GetOverrideCid(int cid)
	{
		if (StageDesc.Type != RegionType.Daily)
			return cid;

		int stageElement = 2 + DailyElementIndex; // 불=2, 물=3, 번개=4
		int cidElement = EidHelper.GetElement(cid);

		if (cidElement == stageElement)
			return cid;

		int resultCharacterId = cid + (stageElement - cidElement) * 10;
		return resultCharacterId;
	}


	public int FriendRaidAttackDamageBeforePlay = 0;
	public FriendRaidData FriendRaidPlayInstance;
	public FriendRaidData FriendRaidResultInstance;

	public GameResult Result;
	public GameResultStat ResultStat;

	public float PlayTime;
	public float PauseTime;
	public List<float> WavePlayTimes;
	public byte WaveProgress;
	public float CoreHealth;
	public List<Goods> Rewards;
	public List<int> FriendRewardIndices;
	public List<Goods> StageRewards;
	public List<Goods> RegionMaxScoreRewards;

	public short SkillUsageCount;     // 사용한 스킬 수
	public short ManualMoveCount;     // 수동 이동 횟수
	public float GameFpsAvg;        // 게임 중 고려되는 평균 fps
	public float GameFpsMin;        // 게임 중 고려되는 최저 fps

	public FriendRaidData EncounteredFriendRaidInstance;
	public int RaidAttackDamage;

	public class Member
	{
		public int InventoryItemId;
		public int CharacterId;
		public short Level;
		public int SkillId;         // CharacterDesc에서 가져오는 스킬이 아닌 현재 장착하고 있는 스킬Id
		public short PowerLevel;
		public int AwakeningData;

		public Member() { }
		public Member(int itemId, UserItem item)
		{
			InventoryItemId = itemId;
			CharacterId = item.CharacterId;
			Level = item.Level;
			SkillId = item.Character.ActiveSkillId;
			PowerLevel = item.PowerLevel;
			AwakeningData = item.AwakeningData;
		}

		public Character CharacterDesc
		{
			get { return Character.Table.TryGet(CharacterId); }
		}

		public LeaderSkillItem[] GetLeaderSkillItems()
		{
			return CharacterDesc.GetLeaderSkillItems(AwakeningData);
		}

		public float GetAwakeningValue(AwakeningSkillType skillType)
		{
			return GameRule.Data.GetAwakeningValue(AwakeningData, skillType);
		}
	}

	public class Team
	{
		public int TeamId;
		public Member[] Members;

		public Team() { }

		public Member this[int key]
		{
			get { return Members[key]; }
			set { Members[key] = value; }
		}
	}

	public int Distance;  // 0은 최초 지형, 1은 2번째 지형
	public int AccumDistance;  // 0은 최초 지형, 1은 2번째 지형
	public List<Goods> MaxDistanceRewards;
	public List<Goods> AccumDistanceRewards;

	public TutorialSequenceId TutorialSequenceId;

	// 네트워크 에러로 인한 오프라인 게임 여부
	public bool OfflineGameMode;

	// 개발자 모드 - Monster Performacne Test 를 위한 설정
	public class DevPerformanceTest
	{
		public float MonsterLifeTime;
		public bool HideRender;
		public bool UseSkill;
		public bool FasterGame;
		public bool HideBackground;
		public bool DisableCollision;
	}
	public DevPerformanceTest DevTestMode;

	// 개발자 모드 - Character Tool Mode 를 위한 설정
	public bool DevCharacterToolMode;
	public int DevCharacterToolMonsterOverrideId;
}
