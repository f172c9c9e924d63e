/*
 * Two extension methods over a three-element cycle: controlling maps Fire to Wood, Wood to Water
 * and Water to Fire, and destructive runs the same cycle backwards, so each undoes the other, as
 * Fire goes to Wood and back to Fire. Any element outside these three maps to itself.
 */
using TemplateTable;

namespace GameCommon.Data
{
	public static class CharacterElementExtension
	{
		public static CharacterElement GetControllingElement(this CharacterElement v)
		{
			switch(v)
			{
				case CharacterElement.Fire: return CharacterElement.Wood;
				case CharacterElement.Water: return CharacterElement.Fire;
				case CharacterElement.Wood: return CharacterElement.Water;
				default: return v;
			}
		}

		public static CharacterElement GetDestructiveElement(this CharacterElement v)
		{
			switch(v)
			{
				case CharacterElement.Fire: return CharacterElement.Water;
				case CharacterElement.Water: return CharacterElement.Wood;
				case CharacterElement.Wood: return CharacterElement.Fire;
				default: return v;
			}
		}
	}
}
