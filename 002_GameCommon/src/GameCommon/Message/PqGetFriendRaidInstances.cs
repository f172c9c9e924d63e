/*
 * Holds the friend raid instance that the raid request, reply and push messages in this file
 * carry. FriendRaidData keeps times, boss hp and participant records, and derives expiry, failure,
 * reward types and entry checks from them using FriendRaid.Table settings and Clock.ServiceNow.
 * GetParticipantData is the lookup that the reward and play-count methods build on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Message;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using Newtonsoft.Json;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region Define

	[ProtoContract]
	public class FriendRaidParticipant
	{
		[ProtoMember(1)]
		public int Uid;

		[ProtoMember(2)]
		public int Damage;

		[ProtoMember(3)]
		public int PlayCount;

		[ProtoMember(4)]
		public List<int> TeamCharacterIds;
	}

	[ProtoContract]
	public class FriendRaidData
	{
		[ProtoMember(1)]
		public int Id;

		[ProtoMember(2)]
		public int FriendRaidId;

		[ProtoMember(3)]
		public int FinderUid;

		[ProtoMember(4)]
		public DateTime StartTime;

		[ProtoMember(5)]
		public DateTime FinishTime;

		[ProtoMember(6)]
		public int BossHp;

		[ProtoMember(7)]
		public int FinisherUid;

		[ProtoMember(8)]
		public List<FriendRaidParticipant> Participants;

		[ProtoMember(9)]
		public bool FinderRewardTaken;

		[JsonIgnore]
		public DateTime ExpiredTime
		{
			get
			{
				// Without a table row, expiry is FinishTime itself; otherwise it is FinishTime
				// plus CloseWaitingDuration, e.g. 12:00 plus 30 minutes expires at 12:30.
				var data = FriendRaid.Table.TryGet(FriendRaidId);
				return data != null ? FinishTime.Add(data.CloseWaitingDuration) : FinishTime;
			}
		}

		[JsonIgnore]
		public bool Expired { get { return ExpiredTime < Clock.ServiceNow; } }

		/// <summary>
		/// A raid with a finisher never counts as failed, however long after FinishTime.
		/// </summary>
		[JsonIgnore]
		public bool ClearFailed { get { return FinisherUid == 0 && FinishTime < Clock.ServiceNow; } }

		public FriendRaidData Clone()
		{
			// Participants is assigned by reference, so the copy and the source share one list.
			return new FriendRaidData
			{
				Id = this.Id,
				FriendRaidId = this.FriendRaidId,
				FinderUid = this.FinderUid,
				StartTime = this.StartTime,
				FinishTime = this.FinishTime,
				BossHp = this.BossHp,
				FinisherUid = this.FinisherUid,
				Participants = this.Participants,
				FinderRewardTaken = this.FinderRewardTaken
			};
		}

		public FriendRaidRewardType[] GetRewardTypes(int uid)
		{
			// Without a participant record a uid gets nothing, even the finder.
			FriendRaidParticipant participant = GetParticipantData(uid);
			if (participant == null)
				return new FriendRaidRewardType[] { };

			// On a failed raid only the finder receives anything, and only the Finder type.
			if (ClearFailed)
			{
				if (uid == FinderUid)
					return new FriendRaidRewardType[] { FriendRaidRewardType.Finder };
				else
					return new FriendRaidRewardType[] { };
			}

			// Finder is checked first, so a finder who also finished the raid gets Finder, not
			// Finisher.
			if (uid == FinderUid) // 소환자 + 참가자
				return new FriendRaidRewardType[] { FriendRaidRewardType.Finder, FriendRaidRewardType.Participant };
			else if (uid == FinisherUid) // 처치자 + 참가자
				return new FriendRaidRewardType[] { FriendRaidRewardType.Finisher, FriendRaidRewardType.Participant };
			else // 기여자(+ 0 피해입힌 사람이 존재 안함 && 피해 입힌 사람중 최고 데미지였을 때) + 참가자
			{
				// This set always holds the current participant, so Max never sees an empty
				// sequence.
				var participants = Participants.Where(p => p.Uid != FinderUid && p.Uid != FinisherUid);
				var maxDamage = participants.Max(p => p.Damage);
				// Ties all qualify and zero never does: damages 0, 40, 40 give both 40s
				// Contributor, while all zeros give only Participant.
				if (maxDamage > 0 && participant.Damage == maxDamage)
					return new FriendRaidRewardType[] { FriendRaidRewardType.Contributor, FriendRaidRewardType.Participant };
				else
					return new FriendRaidRewardType[] { FriendRaidRewardType.Participant };
			}
		}

		public Goods GetReward(int uid)
		{
			// No table row yields Goods.Empty.
			var data = FriendRaid.Table.TryGet(FriendRaidId);
			if (data != null)
				return data.GetReward(GetRewardTypes(uid));
			else
				return Goods.Empty;
		}

		public bool IsEnterable(TrackableUserContext uc, int uid)
		{
			// Needs the raid still running and a play count below the table maximum; with a
			// maximum of 3, PlayCount 3 is refused. A finished raid stops before the table indexer
			// is reached.
			return FinishTime > Clock.ServiceNow && (GetUserPlayCount(uid) < FriendRaid.Table[FriendRaidId].GetMaxPlayCount(uc));
		}

		public FriendRaidParticipant GetParticipantData(int uid)
		{
			if (Participants == null)
				return null;

			return Participants.Find(_ => _.Uid == uid);
		}

		public int GetUserPlayCount(int uid)
		{
			var participant = GetParticipantData(uid);
			return participant != null ? participant.PlayCount : 0;
		}
	}
	#endregion

	#region 연맹 메시지 조회

	[ProtoContract]
	[TypeAlias]
	public class PqGetFriendRaidInstance : MessageBase
	{
		[ProtoMember(1)]
		public int InstanceId;
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetFriendRaidInstance : MessageBase
	{
		[ProtoMember(1)]
		public FriendRaidData Instance;
	}

	[ProtoContract]
	[TypeAlias]
	public class PqGetFriendRaidInstanceList : MessageBase
	{
	}

	[ProtoContract]
	[TypeAlias]
	public class PrGetFriendRaidInstanceList : MessageBase
	{
		[ProtoMember(1)]
		public List<FriendRaidData> Instances;
	}

	#endregion 연맹 메시지 조회

	#region 연맹전 정보 알림/응답

	[ProtoContract]
	[TypeAlias]
	public class PcFriendRaidDataFound : MessageBase
	{
		[ProtoMember(1)]
		public FriendRaidData Instance;
	}

	[ProtoContract]
	[TypeAlias]
	public class PcFriendRaidDataCleared : MessageBase
	{
		[ProtoMember(1)]
		public int InstanceId;
		[ProtoMember(2)]
		public int FinisherUid;
		[ProtoMember(3)]
		public DateTime FinishTime;
	}

	[ProtoContract]
	[TypeAlias]
	public class PcFriendRaidDataUpdated : MessageBase
	{
		[ProtoMember(1)]
		public int InstanceId;
		[ProtoMember(2)]
		public int PlayerUid;
		[ProtoMember(3)]
		public int BossHp;
	}


	[ProtoContract]
	[TypeAlias]
	public class PcAddFriendRaidInstances : MessageBase
	{
		[ProtoMember(1)]
		public List<FriendRaidData> Instances;
	}
	#endregion 연맹전 정보 알림/응답
}
