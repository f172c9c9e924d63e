/*
 * Awakening template row with pick weight, grade, skill type and a float skill value, reachable
 * through the static int-keyed AwakeningTable.
 */
using TemplateTable;

namespace GameCommon.Data
{
	public class Awakening
	{
		[EidCategory(EidHelper.Category.Awakening)]
		public int Id;
		public int PickWeight;
		public string Name;
		public AwakeningGrade Grade;
		public AwakeningSkillType SkillType;
		public float SkillValue;

		public static AwakeningTable Table;
	}

	public class AwakeningTable : TemplateTable<int, Awakening>
	{
	}
}
