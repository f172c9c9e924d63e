using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/VolleySkill")]
public class VolleySkill : SkillBase
{
    public Transform Bullet;
    public Transform[] Spawns;
    public int ShotCount;
    public float ShotDelay;
    public Vector3 EffectPosition;

    private float AttackDamage
    {
        get
        {
            return Parameters.Length > 0 ? Parameters[0] * GetAttackPower() : 0;
        }
    }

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

        yield return new GameResourceEntry
        {
            PoolName = "InGameObject",
            ResourceName = Bullet.name,
            Prefab = Bullet.transform,
            Count = Spawns.Length,
            ChildEntries = Bullet.GetComponent<BulletBase>().GetPreloadEntries(Character.Element).ToList(),
        };
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, NearLayerName);
        }

        StartCoroutine(Process());
    }

    private IEnumerator Process()
    {
        var attackDamage = AttackDamage;

        for (int j = 0; j < ShotCount; j++)
        {
            for (int i = 0; i < Spawns.Length; i++)
            {
                var bullet = BulletBase.Spawn(
                    Controller,
                    Bullet,
                    Spawns[i].localPosition,
                    Spawns[i].localRotation,
                    new BulletProperty(null, CollisionLayer.Player, new[] { CollisionLayer.Enemy })
                    {
                        DamageMultiplier = attackDamage,
                        Element = CharacterElement.Fire,
                        CheckSkillImmune = true,
                        SkillDamageLabelType = SkillDamageLabelType,
                    });

                if (i == 0)
                {
                    (bullet as BulletBase).OnFireEvent();
                }
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(ShotDelay));
            }

            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(ShotDelay));
        }
    }
}
