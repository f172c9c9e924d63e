using System.Collections.Generic;

// Like TankSkillAotWorkaround: names the generic collections the level and spawn data are read into,
// so an ahead-of-time build keeps them (G.LoadGameSettings calls it on a path that never runs).
public static class LevelDescriptorAotWorkaround
{
	public static void TryAotWorkaround()
	{
		var objs = new List<object>();
		objs.Add(new List<WaveDescriptor>());
		objs.Add(new List<WaveSpawnDescriptor>());
		objs.Add(new List<MeteorSpawnGroupDescriptor>());
		objs.Add(new List<BuffItemDropDescriptor>());
		objs.Add(new Dictionary<string, SpawnGroupDescriptor>());
		objs.Add(new Dictionary<string, MonsterMovePatternStyleDesc>());
		objs.Add(new List<MonsterMovePatternDetailDesc>());
	}
}
