using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;

// A stage's wave layout (Resources Stage/<WavePath>.json): the waves in order, each with its spawns.
public class LevelDescriptor
{
	public float StartScrollScale;
	public WaveDescriptor[] Waves;

	// Endless battle: the waves of the file repeat until the endless wave count is reached.
	public void GenerateEndlessWave()
	{
		var count = G.GameSettings.EndlessWaveCount;
		if (Waves == null || Waves.Length == 0 || Waves.Length >= count)
		{
			return;
		}

		var waves = new List<WaveDescriptor>(Waves);
		for (var i = 0; waves.Count < count; ++i)
		{
			waves.Add(Waves[i % Waves.Length]);
		}
		Waves = waves.ToArray();
	}

	// Horde battle: the day's element (fire, water, lightning from index 0) is every wave's element,
	// and the sub index picks where the wave order starts.
	public void GenerateHordeWave(int dailyElementIndex, int dailyElementSubIndex)
	{
		if (Waves == null || Waves.Length == 0)
		{
			return;
		}

		var element = (CharacterElement)(2 + dailyElementIndex);
		var start = ((dailyElementSubIndex % Waves.Length) + Waves.Length) % Waves.Length;
		Waves = Waves.Skip(start).Concat(Waves.Take(start)).Select(w => w.WithElement(element)).ToArray();
	}
}

public class WaveDescriptor
{
	public string BackgroundImage;
	public CharacterElement Element;
	public float StartScrollDuration;
	public float StartScrollScale;
	public float ScrollScale;
	public float? Timeout;
	public int Distance;
	public float? MonsterHpMultiply;
	public float? ShootableHpMultiply;
	public float? CoreDamageMultiply;
	public float MeteorSpeedMultiply = 1f;
	public WaveSpawnDescriptor[] Spawns;
	public MeteorSpawnGroupDescriptor[] MeteorSpawnGroups;

	public WaveDescriptor WithElement(CharacterElement element)
	{
		var copy = (WaveDescriptor)MemberwiseClone();
		copy.Element = element;
		return copy;
	}
}

// Endless waves drop meteors in groups, one group after another while the wave plays.
public class MeteorSpawnGroupDescriptor
{
	public float NextSpawnDelay;
	public WaveSpawnDescriptor[] SpawnGroupDescs;
}
