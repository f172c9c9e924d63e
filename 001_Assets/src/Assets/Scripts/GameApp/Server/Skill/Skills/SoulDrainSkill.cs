using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/SoulDrainSkill")]
public class SoulDrainSkill : SkillBase
{
    public ParticleSystem HitEffect;
    public ParticleSystem DrainEffect;
    public Vector2 MoveDurationRange;
    public Vector2 TargetPosition;
    public Vector2 Size;
    public Vector3 EffectPosition;
    public float AbsorbRate;
    public int AbsorbMaxCount;

    private float _damagePercent;
    private float _stunDuration;
    private List<Tweener> _tweeners1;
    private List<Tweener> _tweeners2;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1,
            };
        }

        if (HitEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = HitEffect.name,
                Prefab = HitEffect.transform,
                Count = 10,
            };
        }

        if (DrainEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = DrainEffect.name,
                Prefab = DrainEffect.transform,
                Count = 10,
            };
        }
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            _damagePercent = Parameters[0];
        }
        if (Parameters.Length > 1)
        {
            _stunDuration = Parameters[1];
        }

        _tweeners1 = new List<Tweener>();
        _tweeners2 = new List<Tweener>();
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, MidLayerName);
        }

        CollisionInfo[] results;
        int resultCount;
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - Size.x * 0.5f,
            TargetPosition.y - Size.y * 0.5f,
            TargetPosition.x + Size.x * 0.5f,
            TargetPosition.y + Size.y * 0.5f,
            -1,
            CollisionPredicate.MonsterPredicate,
            out results,
            out resultCount);

        if (resultCount <= 0)
        {
            return;
        }

        List<int> shuffledIndexes = null;
        if (resultCount > AbsorbMaxCount)
        {
            shuffledIndexes = new List<int>(Enumerable.Range(0, resultCount));
            shuffledIndexes = Utility.Shuffle(shuffledIndexes).ToList();
            shuffledIndexes.RemoveRange(AbsorbMaxCount, resultCount - AbsorbMaxCount - 1);
        }

        int absorbCount = 0;
        for (int i = 0; i < resultCount; i++)
        {
            var monster = results[i].Go.GetComponent<GameMonster>();

            if (monster.IsImmuneSkill())
            {
                monster.SpawnImmuneEffect();

                continue;
            }
            if (monster.Descriptor.ImmunePercentDamage)
            {
                monster.SpawnImmuneEffect();
            }
            else
            {
                var hitInfo = new HitInfo
                {
                    Damage = (int)monster.Hp * _damagePercent,
                    Element = CharacterElement.Fire,
                };
                monster.OnDamaged(gameObject, hitInfo);
                ParticleUtil.Spawn(ParticleCategory.Skill, HitEffect, monster.transform, NearLayerName, false);

                if (shuffledIndexes == null || shuffledIndexes.Contains(i))
                {
                    int count = monster.IsBoss ? 5 : 1;
                    for (int j = 0; j < count; j++)
                    {
                        if (absorbCount >= AbsorbMaxCount)
                        {
                            break;
                        }

                        absorbCount++;
                        StartCoroutine(Absorb(monster, j * 0.1f));
                    }
                }
            }

            monster.SetStun(_stunDuration, true);
        }
    }

    private void FixedUpdate()
    {
        if (_tweeners1 != null && _tweeners1.Any())
        {
            bool removeAll = true;
            foreach (var t in _tweeners1)
            {
                if (t.TweenVar.elapsed < t.TweenVar.duration)
                {
                    float value = t.TweenVar.Update(Time.fixedDeltaTime, true);
                    t.Effect.transform.position = t.InitPos + (t.TargetPos - t.InitPos) * value;

                    removeAll = false;

                    if (t.TweenVar.elapsed >= t.TweenVar.duration)
                    {
                        float moveDuration = Random.Range(MoveDurationRange.x, MoveDurationRange.y);
                        _tweeners2.Add(new Tweener
                        {
                            Effect = t.Effect,
                            TweenVar = new TweenVar(0, 1, moveDuration, EaseType.EaseOutCirc),
                            InitPos = t.Effect.transform.position,
                            TargetPos = new Vector3(Random.Range(-45, 45), 0, 10),
                        });
                    }
                }
            }

            if (removeAll)
            {
                _tweeners1.Clear();
            }
        }

        if (_tweeners2 != null && _tweeners2.Any())
        {
            bool removeAll = true;
            foreach (var t in _tweeners2)
            {
                if (t.TweenVar.elapsed < t.TweenVar.duration)
                {
                    float value = t.TweenVar.Update(Time.fixedDeltaTime, true);
                    t.Effect.transform.position = t.InitPos + (t.TargetPos - t.InitPos) * value;

                    removeAll = false;

                    if (t.TweenVar.elapsed >= t.TweenVar.duration)
                    {
                        ParticleUtil.Despawn(t.Effect);
                        Controller.Core.HealByMaxHpPercent(AbsorbRate, MoveDurationRange.y);
                    }
                }
            }

            if (removeAll)
            {
                _tweeners2 = new List<Tweener>();
            }
        }
    }

    private IEnumerator Absorb(GameMonster monster, float delay)
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(delay));

        var eff = ParticleUtil.Spawn(ParticleCategory.Skill, DrainEffect, monster.transform, NearLayerName, false, false);
        _tweeners1.Add(new Tweener
        {
            Effect = eff,
            TweenVar = new TweenVar(0, 1, 0.2f, EaseType.EaseOutCirc),
            InitPos = eff.transform.position,
            TargetPos = new Vector3(monster.TopPosition.x + Random.Range(-10, 10), monster.TopPosition.y, monster.TopPosition.z + 10),
        });
    }
    private class Tweener
    {
        public ParticleSystem Effect;
        public TweenVar TweenVar;
        public Vector3 InitPos;
        public Vector3 TargetPos;
    }
}
