/*
 * Builds and uses the object pools that a stage spawns from, as extension methods on the game
 * controller. The loading coroutine first fills the "InGameObject" and "Particle" pools from the
 * level analysis and the preload lists, and only then runs monster loading. The spawn methods
 * later fetch monster, meteor and effect prefabs from those pools by name, so they depend on that
 * loading having finished. Wave descriptors are expanded into spawn units, which drive the monster
 * spawns, the delay marks and the item drops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using TemplateTable;
using GameCommon.Data;
using GameCommon;

public static partial class SpawnExtension
{
    /// <summary>
    /// Coroutine that registers every prefab pool before the stage starts. A resource that fails to
    /// load is logged and skipped, so loading keeps going with what remains. It yields only at the
    /// end, when it waits for monster loading to finish.
    /// </summary>
    public static IEnumerator ProcessLoadSpawnPool(this GameController controller, LevelAnalyzer analyzer)
    {
        // Each entry pairs a resource name with the instance count the analyzer expects, and that
        // count becomes the pool's preload size.
        foreach (var pair in analyzer.TotalPrefabCount)
        {
            var resource = G.ResourceManager.LoadGameResource(pair.Key, "GameObject");
            if (resource == null)
            {
                G.Logger.ErrorFormat("스크립트 프리팹({0}) 로딩에 실패했습니다.", pair.Key);
                continue;
            }
            SpawnPoolUtil.CreatePrefabPool("InGameObject", resource, pair.Value);
        }
        G.Logger.Info(string.Format("InGameObject PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));

        foreach (var pair in analyzer.TotalParticleCount)
        {
            var resource = G.ResourceManager.LoadGameResource(pair.Key, "GameParticle");
            if (resource == null)
            {
                G.Logger.ErrorFormat("스크립트 파티클({0}) 로딩에 실패했습니다.", pair.Key);
                continue;
            }
            SpawnPoolUtil.CreatePrefabPool("Particle", resource, pair.Value);
        }
        G.Logger.Info(string.Format("Particle PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));


        foreach (var pair in GameResourcePreloadList.GameObjectPreloadList)
        {
            // An entry tagged RegionType.None is loaded for every stage type; any other tag is
            // loaded only when it matches the current stage type.
            if (pair.Item3 != RegionType.None &&
                pair.Item3 != G.GameContext.StageDesc.Type)
            {
                continue;
            }
            var resource = G.ResourceManager.LoadGameResource(pair.Item1, "GameObject");
            if (resource == null)
            {
                G.Logger.ErrorFormat("게임 오브젝트 ({0}) 로딩에 실패했습니다.", pair.Item1);
                continue;
            }
            SpawnPoolUtil.CreatePrefabPool("InGameObject", resource, pair.Item2);
        }
        G.Logger.Info(string.Format("Preload InGameObject PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));

        // The same folder is registered twice: the plain folder with a size of 0, and the "_Avg"
        // folder sized by the average number of monsters that appear.
        SpawnPoolUtil.CreatePrefabPoolInFolder("InGamePrefab", "InGamePrefab", 0);
        SpawnPoolUtil.CreatePrefabPoolInFolder("InGamePrefab", "InGamePrefab_Avg", analyzer.AverageAppearMonsterCount);
        G.Logger.Info(string.Format("Preload InGamePrefab PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));

        foreach (var pair in GameResourcePreloadList.GameParticlePreloadList)
        {
            if (pair.Item3 != RegionType.None &&
                pair.Item3 != G.GameContext.StageDesc.Type)
            {
                continue;
            }
            var resource = G.ResourceManager.LoadGameResource(pair.Item1, "GameParticle");
            if (resource == null)
            {
                G.Logger.ErrorFormat("게임 파티클 ({0}) 로딩에 실패했습니다.", pair.Item1);
                continue;
            }
            SpawnPoolUtil.CreatePrefabPool("Particle", resource, pair.Item2);
        }
        G.Logger.Info(string.Format("Preload Particle PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));

        foreach (var resourceName in GameResourcePreloadList.AvgGameParticlePreloadList)
        {
            var resource = G.ResourceManager.LoadGameResource(resourceName, "GameParticle");
            if (resource == null)
            {
                G.Logger.ErrorFormat("게임 파티클 ({0}) 로딩에 실패했습니다.", resourceName);
                continue;
            }
            // These particles scale with how many monsters appear at once, so their pool size is
            // the analyzer's average rather than a fixed count.
            SpawnPoolUtil.CreatePrefabPool("Particle", resource, analyzer.AverageAppearMonsterCount);
        }
        G.Logger.Info(string.Format("Preload Avg Particle PrefabPool Load Complete, {0}", Time.realtimeSinceStartup));

        yield return controller.StartCoroutine(ProcessLoadMonster(controller, analyzer));
        G.Logger.Info(string.Format("ProcessLoadMonster Complete, {0}", Time.realtimeSinceStartup));
    }

    /// <summary>
    /// There is no yield here, so every monster is spawned when the method is called, not when the
    /// result is enumerated. The result holds one instance id per PositionBase × RelativePositions
    /// pair, for example 2 bases × 3 offsets give 6 monsters. If the prefab cannot be found, it
    /// returns an empty sequence and spawns nothing.
    /// </summary>
    public static IEnumerable<long> SpawnMonsters(
        this GameController controller, WaveSpawnUnit spawnInfo, WaveSpawnGroup spawnGroup)
    {
        int monsterId = spawnInfo.Descriptor.MonsterId;

        Transform prefab = GetMonsterPrefab(monsterId);
        if (prefab == null)
        {
            return Enumerable.Empty<long>();
        }

        var instanceIds = new List<long>();

        // The wave-skip drop flag is set only for a skip-wave group that has exactly one monster.
        bool skipWaveDrop = spawnGroup.SkipWave && (spawnGroup.MonsterCount == 1);
                
        var appearDesc = spawnInfo.Descriptor.SpawnAppear;

        foreach (Vector3 posBase in spawnInfo.PositionBase)
        {
            for (int i = 0; i < spawnInfo.RelativePositions.Length; ++i)
            {
                Vector3 monsterPos = posBase + spawnInfo.RelativePositions[i];
                // With an appear animation, the monster starts displaced by the appear offset, and
                // StartSpawnAppear below moves it to its real position.
                Vector3 spawnPos = (appearDesc != null) ? monsterPos + appearDesc.PositionBase : monsterPos;

                GameMonster monster = GameMonster.Spawn(controller, prefab, spawnPos, spawnGroup.CoolDownMultiplier, skipWaveDrop, null, true);

                if (appearDesc != null)
                {
                    if (G.GameContext.StageDesc.Type == RegionType.Endless && controller.WaveManager.IsSkipWave)
                    {
                        // In endless stages, while waves are being skipped, the appear duration is
                        // scaled by the wave manager's inverse normalize time.
                        monster.Movement.StartSpawnAppear(monsterPos, appearDesc.Duration * controller.WaveManager.InverseNormalizeTime);
                    }
                    else
                    {
                        monster.Movement.StartSpawnAppear(monsterPos, appearDesc.Duration);
                    }
                }
                monster.Movement.StartMovePattern(spawnInfo.Descriptor.MovePattern);

                if (spawnInfo.Descriptor.CircularMove != null)
                {
                    CircularMoveDescriptor desc = spawnInfo.Descriptor.CircularMove;
                    // The start angle spreads monsters evenly around the circle by their index:
                    // with 4 relative positions, the angles are 0, 90, 180 and 270 degrees.
                    monster.Movement.StartCircularPattern(desc.Direction, desc.Duration, 360f / spawnInfo.RelativePositions.Length * i, desc.CounterClockwise);
                }
                monster.Movement.StartZigzagPattern(spawnInfo.Descriptor.ZigzagMove, spawnInfo.Descriptor.ZigzagIndex);

                // Silence is set for ActionDelay, which holds back the monster's actions after it
                // spawns.
                monster.GetCondition(MonsterCondition.Silence).Set(spawnInfo.ActionDelay);
                instanceIds.Add(monster.InstanceId);
            }
        }
        return instanceIds;
    }

    /// <summary>
    /// Coroutine that shows warning marks, waits, and then fires one meteor bullet per base and
    /// offset pair. Both the marks and the meteors use the same PositionBase × relativePositions
    /// grid.
    /// </summary>
    public static IEnumerator ProcessMeteorSpawn(this GameController controller, Vector3[] positionBase, Vector3[] relativePositions, float damageMultiplier, float speedMultiplier = 1.0f)
    {
        List<ParticleSystem> meteors = new List<ParticleSystem>();
        foreach (Vector3 posBase in positionBase)
        {
            foreach (Vector3 p in relativePositions)
            {
                Vector3 targetPos = posBase + p;
                // Only the warning mark's z is forced to 100; the meteor bullets below are spawned
                // at the unmodified position.
                targetPos.z = 100.0f;
                meteors.Add(
                    ParticleUtil.Spawn(
                        ParticleCategory.Monster, "Monster_WarningMark_Line",
                        targetPos, Quaternion.identity, "VeryVeryNear"));
            }
        }

        AudioController.Play("Meteor_Alarm");

        if (G.GameContext.StageDesc.Type == RegionType.Endless)
        {
            // The wave index is captured before the wait, so a wave change during the warning can
            // be detected afterwards.
            int currentWaveIndex = controller.WaveManager.CurrentWaveIndex;
            yield return controller.StartCoroutine(
                CoroutineUtil.WaitForSecondsOnFixedUpdate(
                    G.GameSettings.EndlessWaveMeteorSpawnTime, () =>  currentWaveIndex == controller.WaveManager.CurrentWaveIndex));

            // If the wave moved on, the alarm is stopped, the marks are removed and no meteors are
            // fired.
            if (currentWaveIndex != controller.WaveManager.CurrentWaveIndex)
            {
                AudioController.Stop("Meteor_Alarm");
                foreach (ParticleSystem meteor in meteors)
                {
                    ParticleUtil.Despawn(meteor);
                }
                yield break;
            }
        }
        else
        {

            // Non-endless stages always wait a fixed 3 seconds.
            yield return controller.StartCoroutine(
            CoroutineUtil.WaitForSecondsOnFixedUpdate(3.0f));
        }

        foreach (ParticleSystem meteor in meteors)
        {
            ParticleUtil.Despawn(meteor);
        }

        var effPool = PoolManager.Pools["InGameObject"];
        Transform prefab;

        // The meteor prefab comes from the pooled prefabs first and falls back to Resources.Load.
        // If neither finds it, the coroutine ends with the warnings already removed.
        if (!effPool.prefabs.TryGetValue(G.GameSettings.MeteorPrefab, out prefab))
        {
            prefab = Resources.Load<Transform>(G.GameSettings.MeteorPrefab);
        }
        if (prefab == null) yield break;

        foreach (Vector3 posBase in positionBase)
        {
            foreach (Vector3 p in relativePositions)
            {
                Vector3 targetPos = posBase + p;

                // Meteors belong to the Enemy layer and collide with Player, but they deal damage
                // to both Player and Core.
                BulletProperty bulletProperty =
                new BulletProperty(null, CollisionLayer.Enemy, new CollisionLayer[] { CollisionLayer.Player })
                {
                    DamageLayers = new CollisionLayer[] { CollisionLayer.Player, CollisionLayer.Core },
                    DamageMultiplier = damageMultiplier,
                    SpeedMultiplier = speedMultiplier,
                };

                // The bullet is rotated 180 degrees around Y.
                BulletBase.Spawn(controller, prefab, targetPos, Quaternion.Euler(0.0f, 180.0f, 0.0f), bulletProperty);
            }
        }
        AudioController.Play("Meteor_Appearance");
    }

    /// <summary>
    /// Spawns one buff-box monster at a random spawn entry, carrying a random buff name.
    /// Random.Range with int bounds excludes the upper bound, so every entry can be chosen; both
    /// arrays must be non-empty for the indexing to work.
    /// </summary>
    public static void SpawnBuffBox(this GameController controller, BuffBox desc)
    {
        Transform monsterPrefab = GetMonsterPrefab(desc.MonsterId);
        if (monsterPrefab != null)
        {
            var buffBoxSpawn = desc.Spawns[UnityEngine.Random.Range(0, desc.Spawns.Length)];

            // The 2D spawn position maps X to world X and Y to world Z, with the height fixed at
            // 0.
            Vector3 pos = new Vector3(buffBoxSpawn.Position.X, 0.0f, buffBoxSpawn.Position.Y);
            string itemName = desc.BuffList[UnityEngine.Random.Range(0, desc.BuffList.Length)];

            GameMonster gameMonster = GameMonster.Spawn(controller, monsterPrefab, pos, 1.0f, false, itemName, true);
            gameMonster.Movement.StartMovePattern(buffBoxSpawn.MovePattern);
        }
    }

    /// <summary>
    /// Returns null, after logging, when the id is missing from the monster table or when no pooled
    /// prefab is registered under the id's decimal string, for example 1001 → "1001".
    /// </summary>
    static Transform GetMonsterPrefab(int id)
    {
        if (!Monster.Table.ContainsKey(id))
        {
            G.Logger.ErrorFormat("몬스터를 찾을 수 없습니다, {0}", id);
            return null;
        }

        var prefabPool = PoolManager.Pools["InGameObject"];
        Transform prefab;
        if (!prefabPool.prefabs.TryGetValue(id.ToString(), out prefab))
        {
            G.Logger.ErrorFormat("몬스터 Prefab을 찾을 수 없습니다, {0}", id);
            return null;
        }

        return prefab;
    }
    /// <summary>
    /// Shows a spawn mark at each future monster position, but only when the spawn has a positive
    /// delay and no appear animation.
    /// </summary>
    public static void SpawnDelayEffect(WaveSpawnUnit spawnInfo)
    {
        if (spawnInfo.SpawnDelay <= 0 ||
            spawnInfo.Descriptor.SpawnAppear != null)
        {
            return;
        }

        int monsterId = spawnInfo.Descriptor.MonsterId;

        var effPool = PoolManager.Pools["Particle"];
        var spawnMonsterMark = effPool.prefabs["Monster_SpawnMark"].GetComponent<ParticleSystem>();

        foreach (Vector3 posBase in spawnInfo.PositionBase)
        {
            foreach (Vector3 p in spawnInfo.RelativePositions)
            {
                ParticleSystem eff =
                    ParticleUtil.Spawn(
                        ParticleCategory.Monster,
                        spawnMonsterMark, posBase + p, Quaternion.identity, "Mid");

                // The mark is scaled by the monster's effect scale, so larger monsters get larger
                // marks.
                ParticleUtil.SetSizeScale(eff, spawnMonsterMark, Monster.Table[monsterId].GetEffectScale());
            }
        }
    }

    /// <summary>
    /// Picks at most one item from the group's drop table, and drops it at the given position.
    /// </summary>
    public static void DropBuffItem(this GameController controller, WaveSpawnGroup spawnGroup, Vector3 position, float spreadX = 0)
    {
        if (spawnGroup.ItemDrops == null || spawnGroup.ItemDrops.Length <= 0)
        {
            return;
        }

        float accumProb = 0.0f;
        // Probabilities are turned into cumulative values. The lambda runs during ToArray, so
        // accumProb holds the total before it is tested. For example, 0.2 and 0.3 become 0.2 and
        // 0.5.
        var itemDrops = spawnGroup.ItemDrops.Select(t => { accumProb += t.Probability; return new BuffItemDropDescriptor { Name = t.Name, Probability = accumProb }; }).ToArray();

        if (accumProb > 0.0f)
        {
            float val = UnityEngine.Random.value;
            // The items whose cumulative value is above the roll are sorted ascending, and the
            // first one wins. With the cumulative values above, a roll of 0.35 picks the second
            // item, and a roll of 0.6 drops nothing.
            foreach (var itemDrop in itemDrops.Where(itemDrop => val < itemDrop.Probability).OrderBy(itemDrop => itemDrop.Probability))
            {
                if (itemDrop.Name == "SkipWaveDrop")
                {
                    if (controller.SkipWaveDropCoolTime.Active)
                    {
                        // While the skip-wave cooldown is active, a rolled skip-wave drop produces
                        // no item at all; it does not fall through to the next candidate.
                        break;
                    }
                    else
                    {
                        controller.SkipWaveDropCoolTime.Start(GameCommon.Data.GameRule.Data.SkipWaveDropCoolTime);
                    }
                }

                BuffItemDrop.Spawn(controller, itemDrop.Name, position, spreadX);
                break;
            }
        }
        else
        {
            // When every probability is zero or less, the items are shuffled by a random key and
            // the first is dropped, so each item is equally likely.
            BuffItemDropDescriptor itemDrop = itemDrops.OrderBy(t => UnityEngine.Random.value).First();
            BuffItemDrop.Spawn(controller, itemDrop.Name, position, spreadX);
        }
    }

    /// <summary>
    /// Expands a descriptor into spawn units. A plain descriptor becomes one unit with a grid of
    /// relative positions. A group descriptor recursively expands the group's own descriptors and
    /// offsets them by this descriptor's values.
    /// </summary>
    public static List<WaveSpawnUnit> BuildWaveSpawnDescriptor(this WaveSpawnDescriptor descriptor)
    {
        List<WaveSpawnUnit> spawnInfos = new List<WaveSpawnUnit>();

        var spawnInfo = new WaveSpawnUnit
        {
            SpawnTime = descriptor.SpawnTime,
            SpawnDelay = descriptor.SpawnDelay,
            PositionBase = descriptor.PositionRange.ToArray(),
            Descriptor = descriptor
        };

        if (string.IsNullOrEmpty(descriptor.SpawnGroup))
        {
            // Count[0], Count[1] and Count[2] become the numbers of columns along X, rows along Z
            // and layers along Y. Any missing axis defaults to 1, and a Count longer than three
            // entries would index past Vector3.
            Vector3 count = Vector3.one;
            if (descriptor.Count != null)
            {
                for (int i = 0; i < descriptor.Count.Length; ++i)
                {
                    count[i] = (float)descriptor.Count[i];
                }
            }

            var positions = new List<Vector3>();
            for (int x = 0; x < count.x; ++x)
            {
                var pos = Vector3.zero;
                if (count.x > 1.0f)
                {
                    // Positions are spaced evenly across SpawnRange and centered on 0. For
                    // example, a range of 10 with 3 columns gives -5, 0 and 5; with a single
                    // column, x stays 0.
                    pos.x = -descriptor.SpawnRange.x * 0.5f + (descriptor.SpawnRange.x / (count.x - 1.0f)) * x;
                }

                for (int z = 0; z < count.y; ++z)
                {
                    if (count.y > 1.0f)
                    {
                        pos.z = -descriptor.SpawnRange.z * 0.5f + (descriptor.SpawnRange.z / (count.y - 1.0f)) * z;
                    }

                    for (int y = 0; y < count.z; ++y)
                    {
                        if (count.z > 1.0f)
                        {
                            pos.y = -descriptor.SpawnRange.y * 0.5f + (descriptor.SpawnRange.y / (count.z - 1.0f)) * y;
                        }

                        // Each grid point gets its own random jitter within ±PositionDelta.
                        positions.Add(pos + CommonUtil.RandomVector3Range(-descriptor.PositionDelta, descriptor.PositionDelta));
                    }
                }
            }

            spawnInfo.RelativePositions = positions.ToArray();
            spawnInfos.Add(spawnInfo);
        }
        else
        {
            var spawnGroupDesc = SpawnGroupDescriptor.GetDescriptor(descriptor.SpawnGroup);
            if (spawnGroupDesc == null)
            {
                // An unknown group name yields an empty list, so nothing spawns for this
                // descriptor.
                return spawnInfos;
            }

            foreach (WaveSpawnUnit spawn in spawnGroupDesc.Spawns.Select(p => BuildWaveSpawnDescriptor(p)).SelectMany(newSpawns => newSpawns))
            {
                spawn.SpawnTime += spawnInfo.SpawnTime;
                spawn.SpawnDelay += spawnInfo.SpawnDelay;
                spawn.ActionDelay += spawnInfo.ActionDelay;
                Vector3[] oldPosBases = spawn.PositionBase;
                // The bases are combined as a cross product, indexed outer-major. For example,
                // outer bases [A, B] with inner bases [p, q] give [A+p, A+q, B+p, B+q].
                spawn.PositionBase = new Vector3[spawnInfo.PositionBase.Length * oldPosBases.Length];
                for (int i = 0; i < spawnInfo.PositionBase.Length; ++i)
                {
                    for (int j = 0; j < oldPosBases.Length; ++j)
                    {
                        spawn.PositionBase[oldPosBases.Length * i + j] = spawnInfo.PositionBase[i] + oldPosBases[j];
                    }
                }
                spawnInfos.Add(spawn);
            }
        }

        return spawnInfos;
    }
}
