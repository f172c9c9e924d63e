/*
 * Holds one character template record, whose plain fields are loaded from JSON, and a table that
 * checks all records together. The JsonIgnore properties are derived. They either read digits of
 * Id or are filled lazily on first access by EnsureAuxiliary. EnsureAuxiliary reads the static
 * Character.Table and the ShootingSkill, ActiveSkill and Stage tables, then caches the results in
 * NonSerialized fields. Those tables must therefore be loaded before any derived property is read.
 * The two OnValidate methods report problems through the callback instead of throwing.
 */
using TemplateTable;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameCommon.Data
{
	public class Character
	{
		// Basics

		[EidCategory(EidHelper.Category.Character)]
		public int Id;
		public string Name;
		public string ShortName;
		public CharacterClass Class;
		public CharacterClass SubClass;
		public CharacterElement Element;
		public HashSet<CharacterTag> Tags;
		public int Grade;
		public const int MAX_STAR = 6;
		public int ShootingLevel;
		public int MaxLevel;
		public int ExpTableId;
		public int RaiseBaseExp;     // in 1/10000
		public int DamageBase;       // in 1/1000
		public float DamageLevelFactor;

		// Shooting Skill

		[JsonIgnore]
		public int ShootingSkillId
		{
			get
			{
				// Class value times 10 plus ShootingLevel; for example, class 3 at level 2 gives
				// 32, which MakeId then places in the ShootingSkill category. Each class gets
				// distinct ids only while ShootingLevel stays within 0–9.
				var id = (int)Class * 10 + ShootingLevel;
				return EidHelper.MakeId(EidHelper.Category.ShootingSkill, id);
			}
		}

		[JsonIgnore]
		public int SubShootingSkillId
		{
			get
			{
				// Returns 0 when there is no sub class, and both EnsureAuxiliary and OnValidate
				// read 0 as "no sub skill".
				if(SubClass == CharacterClass.None) return 0;

				var id = (int)SubClass * 10 + ShootingLevel;
				return EidHelper.MakeId(EidHelper.Category.ShootingSkill, id);
			}
		}

		[JsonIgnore]
		public ShootingSkill ShootingSkill
		{
			get
			{
				// The first read of any cached property resolves all of them at once.
				EnsureAuxiliary();
				return _shootingSkill;
			}
		}

		[JsonIgnore]
		public ShootingSkill SubShootingSkill
		{
			get
			{
				EnsureAuxiliary();
				return _subShootingSkill;
			}
		}

		// Active Skill

		[Ref(typeof(ActiveSkill))]
		public int ActiveSkillId;
		public string Description;

		[JsonIgnore]
		public ActiveSkill ActiveSkill
		{
			get
			{
				EnsureAuxiliary();
				return _activeSkill;
			}
		}

		// Evolution

		public CharacterAndCount[] EvolutionMaterialIds;
		public int EvolutionCost;

		[JsonIgnore]
		public Character[] EvolutionMaterials
		{
			get
			{
				EnsureAuxiliary();
				return _evolutionMaterials;
			}
		}

		[JsonIgnore]
		public Character EvolutionTarget
		{
			get
			{
				EnsureAuxiliary();

				// ref : EvolveAction.HandlePqFirstStepEvolveCharacter
				return _evolutionTarget;
			}
		}

		[JsonIgnore]
		public Character EvolutionSource
		{
			get
			{
				EnsureAuxiliary();

				// ref : EvolveAction.HandlePqFirstStepEvolveCharacter
				return _evolutionSource;
			}
		}

		// Leader Skill

		public LeaderSkill[] LeaderSkills;

		public LeaderSkillItem[] GetLeaderSkillItems(int awakeningData)
		{
			// Returns null when LeaderSkills is null, and an empty array when LeaderSkills is
			// empty.
			if(LeaderSkills == null) return null;

			var leaderSkillItems = LeaderSkills
				.Select(p=>new LeaderSkillItem {LeaderSkill = p, AwakeningFactor = 0})
				.ToArray();

			// Only the first leader skill gets the awakening bonus; every other item keeps a
			// factor of 0.
			if(leaderSkillItems.Length > 0)
				leaderSkillItems[0].AwakeningFactor = GameRule.Data.GetAwakeningValue(awakeningData, AwakeningSkillType.LeaderSkillUp);
			return leaderSkillItems;
		}

		[JsonIgnore]
		public int Rarity
		{
			get
			{
				// The last digit of Id, minus one, is subtracted from Grade; for example, Id
				// ending in 3 with Grade 5 gives 5 − 2 = 3. A last digit of 0 gives Grade + 1.
				var i = Id % 10 - 1;
				return Grade - i;
			}
		}

		// Selling

		public int SellGold;
		public int SellMedal;

		// Summoning

		public float RubyGachaWeight;
		public float FameGachaWeight;

		// Collection

		public int BaseCardId;
		public int CardId;
		public int CardBookSortIndex;

		// View

		public float FrontScale;
		public bool IsRarelyDropCard;
		public int RecommendIndex;
		public float SkillCutScenePosDelta;
		public float SkillCutSceneScale;
		public string SkillCutSceneComment;
		public string TagComment;
		public string FriendComment;
		public string AdventurerComment;

		// Convert

		public Character GetElementConvertedCharacter(CharacterElement element)
		{
			return Table.TryGet(EidHelper.GetElementConvertedCharacterId(Id, element));
		}

		// Rewards

		[JsonIgnore]
		public Stage[] RewardStages
		{
			get
			{
				EnsureAuxiliary();
				return _rewardStages;
			}
		}

		// Management

		[JsonIgnore]
		public bool IsMaterial
		{
			// Class values above 90 mark a character as material.
			get { return (int)Class > 90; }
		}

		// Variant Character

		[JsonIgnore]
		public Character BaseCharacter
		{
			get { return Table.TryGet(EidHelper.GetBaseCharacterId(this.Id)); }
		}

		[JsonIgnore]
		public bool IsBaseCharacter
		{
			// A base character is one whose Id maps to itself.
			get { return this.Id == EidHelper.GetBaseCharacterId(this.Id); }
		}

		// System

		public static CharacterTable Table;

		/// <summary>
		/// Set only after every lookup succeeds, so an exception partway through leaves it false
		/// and the next access starts over.
		/// </summary>
		[NonSerialized]
		bool _auxiliariesReady;

		[NonSerialized]
		ShootingSkill _shootingSkill;

		[NonSerialized]
		ShootingSkill _subShootingSkill;

		[NonSerialized]
		ActiveSkill _activeSkill;

		[NonSerialized]
		Character[] _evolutionMaterials;

		[NonSerialized]
		Character _evolutionTarget;

		[NonSerialized]
		Character _evolutionSource;

		[NonSerialized]
		Stage[] _rewardStages;

		void EnsureAuxiliary()
		{
			if(_auxiliariesReady) return;

			if(ShootingSkillId != 0)
				_shootingSkill = GameCommon.Data.ShootingSkill.Table[ShootingSkillId];

			if(SubShootingSkillId != 0)
				_subShootingSkill = GameCommon.Data.ShootingSkill.Table[SubShootingSkillId];

			if(ActiveSkillId != 0)
				_activeSkill = GameCommon.Data.ActiveSkill.Table[ActiveSkillId];

			if(EvolutionMaterialIds != null)
			{
				// Keeps the same length and order as EvolutionMaterialIds, so a repeated id gives
				// a repeated entry.
				_evolutionMaterials = new Character[EvolutionMaterialIds.Length];

				for(int i = 0; i < EvolutionMaterialIds.Length; ++i)
					_evolutionMaterials[i] = Table[EvolutionMaterialIds[i].Id];
			}

			if(EvolutionMaterialIds != null && EvolutionMaterialIds.Length > 0)
			{
				// The target is the next Id, but only when at least one material is listed. A
				// non-null empty array yields an empty materials array and no target.
				_evolutionTarget = Table.TryGet(this.Id + 1);
			}

			// ref : EvolveAction.HandlePqFirstStepEvolveCharacter
			var previousCharacter = Table.TryGet(this.Id - 1);
			if (previousCharacter != null && previousCharacter.EvolutionTarget == this)
			{
				_evolutionSource = previousCharacter;
			}

			List<Stage> rewardStages = null;

			// Scans the whole stage table on every record's first access.
			foreach(var stage in Stage.Table.Values)
			{
				if(stage.Rewards == null) continue;

				// Only these five region types count as reward stages.
				if(stage.Type == RegionType.Normal ||
				   stage.Type == RegionType.Weekly ||
				   stage.Type == RegionType.Event ||
				   stage.Type == RegionType.Guerrilla ||
				   stage.Type == RegionType.Superior)
				{
					foreach(var rewardItem in stage.Rewards)
					{
						if(rewardItem.Goods.Type != GoodsType.Character) continue;

						// A stage is added once per matching reward item, so a stage that gives
						// this character twice appears twice.
						if(rewardItem.Goods.Value == Id)
						{
							if(rewardStages == null) rewardStages = new List<Stage>();
							rewardStages.Add(stage);
						}
					}
				}
			}

			// Yields null rather than an empty array when no stage matches.
			_rewardStages = rewardStages != null ? rewardStages.ToArray() : null;

			_auxiliariesReady = true;
		}

		public void OnValidate(Action<string> errorCallback, Func<Type, int, object> dataLookup)
		{
			// The tens digit of Id gives the expected element; for example, Id 1234 gives 123 % 10
			// = 3.
			var expectedElement = Id / 10 % 10;
			if((int)Element != expectedElement)
				errorCallback(string.Format("Element expected {0} but {1}", expectedElement, (int)Element));

			// The main shooting skill is always required, while the sub skill is checked only when
			// its id is nonzero.
			if(!GameCommon.Data.ShootingSkill.Table.ContainsKey(ShootingSkillId))
				errorCallback(string.Format("ShootingSkillId({0}) not found", ShootingSkillId));

			if(SubShootingSkillId != 0 && !GameCommon.Data.ShootingSkill.Table.ContainsKey(SubShootingSkillId))
				errorCallback(string.Format("SubShootingSkillId({0}) not found", SubShootingSkillId));

			if(EvolutionMaterialIds != null)
			{
				var ids = EvolutionMaterialIds.Select(p => p.Id).ToArray();
				var count = ids.Count();
				// Compares every pair of ids, so three equal ids produce three errors, one for
				// each index pair.
				for(int i = 0; i < count - 1; ++i)
				{
					for(int j = i + 1; j < count; ++j)
					{
						if(ids[i] == ids[j])
							errorCallback(string.Format("EvolutionMaterialId Duplicated ([{0}], [{1}])", i, j));
					}
				}
			}
		}
	}

	public class CharacterTable : TemplateTable<int, Character>
	{
		public void OnValidate(Action<string> errorCallback, Func<Type, int, object> dataLookup)
		{
			// Ensure Card Id per Character is unique

			var cardIds = new HashSet<int>();

			foreach(var character in this.Values)
			{
				// A CardId of 0 or less is left out of the uniqueness check.
				if(character.CardId > 0)
				{
					if(!cardIds.Add(character.CardId))
					{
						errorCallback(string.Format("Character[{0}] has duplicate CardId({1})", character.Id,
							character.CardId));
					}
				}
			}

			// Ensure Base Card Id per Base Character is unique

			var baseCardIds = new HashSet<int>();

			foreach(var character in this.Values)
			{
				// There is no CardId-style filter here, so two base characters whose BaseCardId is
				// both 0 are also reported.
				if(character.IsBaseCharacter)
				{
					if(!baseCardIds.Add(character.BaseCardId))
					{
						errorCallback(string.Format("Character[{0}] has duplicate BaseCardId({1})", character.Id,
							character.BaseCardId));
					}
				}
			}

			foreach(var character in this.Values)
			{
				// A variant must share its base's BaseCardId, and a variant whose base record is
				// missing is skipped. The message lists the base Id first.
				if(character.IsBaseCharacter == false && character.BaseCharacter != null)
				{
					if(character.BaseCardId != character.BaseCharacter.BaseCardId)
					{
						errorCallback(
							string.Format("Character[{0}] is base character of Character[{1}], but has different BaseCardId({2}, {3})", 
								character.BaseCharacter.Id,
								character.Id, 
								character.BaseCharacter.BaseCardId, 
								character.BaseCardId));
					}
				}
			}
		}
	}
}
