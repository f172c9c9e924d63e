/*
 * Holds mission template rows and derives stage, region, region type and time-limit values from
 * the generic Parameters array. The derived values apply only to the mission types that use them
 * and fall back to 0 or None otherwise. MissionTable checks that every chained NextMissionId
 * exists.
 */
using System;
using System.Linq;
using Core;
using TemplateTable;
using Core.Utility;
using Newtonsoft.Json;
using TemplateTable.Json;
using GameCommon.Message;

namespace GameCommon.Data
{
	public class Mission
	{
		[EidCategory(EidHelper.Category.Mission)]
		public int Id;
		public string GoogleAchievementId;
		public string AppleAchievementId;
		public string Desc;
		public string DetailDesc;
		public MissionType Type;
		public int[] Parameters;
		public int Goal;
		public MissionState InitState;
		public int NextMissionId;
		public int RequiredRank;
		public Goods[] Rewards;
		public string IconName;
		public MissionPeriodType Period;

		/// <summary>
		/// OnValidate looks up next missions through this static field rather than through the
		/// table being validated, so it must be assigned before validation runs.
		/// </summary>
		public static MissionTable Table;

		[JsonIgnore]
		public int StageId
		{
			get
			{
				if (!Type.IsStageType())
					return 0;

				if (Parameters == null)
					return 0;

				if (Parameters.Count() < 2)
					return 0;

				// Parameters[1] may name a region or a stage; a value that GetRegionId maps to
				// itself is a region, so no stage id is reported.
				if (Parameters[1] == EidHelper.GetRegionId(Parameters[1]))
					return 0;
				else
					return Parameters[1];
			}
		}

		[JsonIgnore]
		public int RegionId
		{
			get
			{
				if (!Type.IsStageType())
					return 0;

				if (Parameters == null)
					return 0;

				if (Parameters.Count() < 2)
					return 0;
				else
					return EidHelper.GetRegionId(Parameters[1]);
			}
		}

		[JsonIgnore]
		public RegionType RegionType
		{
			get
			{
				if (!Type.IsStageType())
					return RegionType.None;

				if (Parameters == null)
					return RegionType.None;
				else
					return (RegionType)Parameters[0];
			}
		}

		[JsonIgnore]
		public int TimeLimit
		{
			get
			{
				if (Type != MissionType.StageInTimeClear)
					return 0;

				if (Parameters.Count() < 3)
					return 0;
				else
					return Parameters[2];
			}
		}
	}

	public class MissionTable : TemplateTable<int, Mission>
	{
		public void OnValidate(Action<string> errorCallback, Func<Type, int, object> dataLookup)
		{
			foreach (var mission in Values)
			{
				var nextMissionId = mission.NextMissionId;
				// A NextMissionId of 0 means the mission has no successor and is not checked.
				if (nextMissionId != 0 && !Mission.Table.ContainsKey(nextMissionId))
				{
					errorCallback(string.Format("Next mission ID[{0}] not found in MissionTable", nextMissionId));
				}
			}
		}
	}
}
