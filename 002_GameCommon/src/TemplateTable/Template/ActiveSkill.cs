/*
 * Active skill template row with element, type, parameter arrays, cooldown and flags; the static
 * Table holds all rows as an int-keyed ActiveSkillTable.
 */
using System;
using TemplateTable;

namespace GameCommon.Data
{
	public class ActiveSkill
	{
		[EidCategory(EidHelper.Category.ActiveSkill)]
		public int Id;
		public CharacterElement Element;
		public string Name;
		public ActiveSkillType Type;
		public string Description;
		public string ParameterDescription;
		public int[] ParameterDamageIndexes;
		public float[] ParameterBases;
		public float[] ParameterLevelFactors;
		public float BaseCoolDown;
		public bool InitialCoolDownActivated;
		public float ContributionFactor;
		public bool UseToggleAction;

		public static ActiveSkillTable Table;

		/// <summary>
		/// Returns ParameterBases[index] directly, so bases {1.5, 3} give 3 for index 1; an index
		/// outside the array throws IndexOutOfRangeException.
		/// </summary>
		public float GetParameter(int index)
		{
			return ParameterBases[index];
		}
	}

	public class ActiveSkillTable : TemplateTable<int, ActiveSkill>
	{
	}
}
