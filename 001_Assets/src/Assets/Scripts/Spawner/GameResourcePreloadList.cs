using System;
using System.Collections.Generic;
using GameCommon.Data;

// What every battle preloads besides the level's own monsters: item drops, meteor and common effects
// (name, pool count, and the stage type it is for; None for all).
public static class GameResourcePreloadList
{
	public static readonly List<Tuple<string, int, RegionType>> GameObjectPreloadList = new List<Tuple<string, int, RegionType>>
	{
		Tuple.Create("CoinDrop", 30, RegionType.None),
		Tuple.Create("KeyDrop", 10, RegionType.None),
		Tuple.Create("PowerUpDrop", 3, RegionType.None),
		Tuple.Create("CoreHealDrop", 3, RegionType.None),
		Tuple.Create("SkillRecoveryDrop", 3, RegionType.None),
		Tuple.Create("ElementPowerUpDrop", 3, RegionType.None),
		Tuple.Create("ElementSkillRecoveryDrop", 3, RegionType.None),
		Tuple.Create("PartyPowerUpDrop", 5, RegionType.Endless),
		Tuple.Create("SkipWaveDrop", 2, RegionType.Endless),
		Tuple.Create("Meteor", 5, RegionType.Endless),
	};

	public static readonly List<Tuple<string, int, RegionType>> GameParticlePreloadList = new List<Tuple<string, int, RegionType>>
	{
		Tuple.Create("BackGround_VanishingLine", 1, RegionType.None),
		Tuple.Create("Monster_Spawn_Boss", 1, RegionType.None),
		Tuple.Create("Monster_Boss_Die", 1, RegionType.None),
		Tuple.Create("Monster_Boss_Die_Explosion", 1, RegionType.None),
		Tuple.Create("Monster_SkillImmuneShield", 3, RegionType.None),
		Tuple.Create("Monster_Attack_Wall_Hit", 3, RegionType.None),
		Tuple.Create("Character_Stun", 5, RegionType.None),
		Tuple.Create("Player_Skill_Use", 2, RegionType.None),
		Tuple.Create("Monster_WarningMark_Line", 5, RegionType.Endless),
		Tuple.Create("EndlessWaveSkipEffect", 1, RegionType.Endless),
		Tuple.Create("EndlessTagMoveCenterEffect", 1, RegionType.Endless),
		Tuple.Create("EndlessTagCoreEffect", 1, RegionType.Endless),
		Tuple.Create("EndlessTagCharacterEffect", 5, RegionType.Endless),
	};

	// Effects every monster may show at once: pooled as many as monsters appear in a wave on average.
	public static readonly List<string> AvgGameParticlePreloadList = new List<string>
	{
		"Monster_Spawn",
		"Monster_SpawnMark",
		"Monster_Dead",
		"Monster_Armor_Hit",
		"Monster_Heal_Target",
	};
}
