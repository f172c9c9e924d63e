/*
 * Presents NPC template rows as though they were users. It builds the user digest and visit
 * records that player-facing code consumes, and maps between NPC template ids and the negative
 * uids used for NPCs. The uid helpers let code that receives any uid tell NPCs apart, look one up
 * in Table and read its element from the main item's character.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Utility;
using GameCommon.Message;
using TemplateTable;
using Newtonsoft.Json;
using TemplateTable.Json;

namespace GameCommon.Data
{
	public class Npc
	{
		[EidCategory(EidHelper.Category.Npc)]
		public int Id;
		public string Name;
		public short Rank;
		public int MainStage;
		public string Comment;
		[Ref(typeof(Character))]
		public int MainItemCharacterId;
		public short MainItemLevel;
		public short MainItemPowerLevel;
		public byte MainItemTranscendence;

		public static NpcTable Table;

		public UserDigestData GetUserDigest()
		{
			// Fields that Npc does not store are given constants: a fixed timestamp for both
			// times, VIP level 0 and no awakening data.
			return new UserDigestData()
			{
				Uid = GetUidFromId(Id),
				Name = Name,
				PhotoUrl = GetPhotoUrlFromId(Id),
				LastOnlineTime = new DateTime(2000, 1, 1),
				Rank = Rank,
				VipLevel = 0,
				MainStage = MainStage,
				Comment = Comment,
				CommentModifyTime = new DateTime(2000, 1, 1),
				MainItemCharacterId = MainItemCharacterId,
				MainItemLevel = MainItemLevel,
				MainItemPowerLevel = MainItemPowerLevel,
				MainItemTranscendence = MainItemTranscendence,
				MainItemAwakeningData = 0,
			};
		}

		public UserVisitData GetUserVisitData()
		{
			return new UserVisitData()
			{
				Uid = GetUidFromId(Id),
				Name = Name,
				PhotoUrl = GetPhotoUrlFromId(Id),
				LastOnlineTime = new DateTime(2000, 1, 1),
				Rank = Rank,
				VipLevel = 0,
				MainStage = MainStage,
				MainTankId = GameRule.Data.TankInitial,
				Comment = Comment,
				CommentModifyTime = new DateTime(2000, 1, 1),
				EndlessLastLeagueId = 0,
				GuildLevel = 0,
				GuildName = "",
				Teams = new List<UserVisitData.Team>() { new UserVisitData.Team()
				{
					TeamId = 1,
					Name = "",
					Characters = new List<UserVisitData.Team.Character>()
					{
						new UserVisitData.Team.Character()
						{
							ItemId = 1,
							CharacterId = MainItemCharacterId,
							Level = MainItemLevel,
							PowerLevel = MainItemPowerLevel,
							Transcendence = MainItemTranscendence,
						},
						new UserVisitData.Team.Character(),
						new UserVisitData.Team.Character(),
						new UserVisitData.Team.Character()
					},
				}}
			};
		}

		private static string GetAuthIdFromId(int npcId)
		{
			return "Npc:" + npcId;
		}

		private static string GetPhotoUrlFromId(int npcId)
		{
			var npcUid = GetAuthIdFromId(npcId);
			// Substring(4) removes the four-character "Npc:" prefix, so NPC id 123 gives
			// "Res:NpcImage/123".
			return "Res:NpcImage/" + npcUid.Substring(4);
		}

		public static int GetUidFromId(int npcId)
		{
			var npcData = EidHelper.GetData(npcId);
			// Negating the id's data part makes NPC uids negative, which is what IsNpcUid tests;
			// data 5 gives uid -5.
			return -npcData;
		}

		public static int GetIdFromUid(int uid)
		{
			// Inverse of GetUidFromId: uid -5 rebuilds the Npc id with data 5, and any
			// non-negative uid gives 0.
			return (uid < 0) ? EidHelper.MakeId(EidHelper.Category.Npc, -uid) : 0;
		}

		[JsonIgnore]
		public Character Character { get { return GameCommon.Data.Character.Table.TryGet(MainItemCharacterId); } }

		[JsonIgnore]
		public CharacterElement Element { get { return Character == null ? CharacterElement.None : Character.Element; } }

		public static CharacterElement GetElementFromUid(int uid)
		{
			// Player uids return None before any table lookup is made.
			if (IsNotNpcUid(uid))
				return CharacterElement.None;

			var npc = Table.TryGet(GetIdFromUid(uid));
			return npc == null ? CharacterElement.None : npc.Element;
		}

		public static bool IsNpcUid(int uid)
		{
			return uid < 0;
		}

		public static bool IsNotNpcUid(int uid)
		{
			return !IsNpcUid(uid);
		}

		public static bool IsNpcUpgradedUid(int uid)
		{
			// Uids of -4 and below count as upgraded.
			return uid <= -4;
		}

		public static int GetNpcUpgradeUid(int uid)
		{
			// Shifts a non-upgraded NPC uid down by 3, so -1 becomes -4 and -3 becomes -6; player
			// uids and uids that are already upgraded are returned unchanged.
			return (IsNotNpcUid(uid) || IsNpcUpgradedUid(uid)) ? uid : uid - 3;
		}
	}

	public class NpcTable : TemplateTable<int, Npc>
	{
	}
}
