using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/SpearThrowSkill")]
public class SpearThrowSkill : SkillBase
{
    public ParticleSystem ChargeEffect;
    public Vector3 ChargeEffectOffset;
    public Transform Bullet;
    public float ChargeDuration;

    private float AttackDamage
    {
        get
        {
            return Parameters.Length > 0 ? Parameters[0] * GetAttackPower() : 0;
        }
    }
    private float StunDuration
    {
        get
        {
            return Parameters.Length > 1 ? Parameters[1] : 0;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        yield return new GameResourceEntry
        {
            PoolName = "Particle",
            ResourceName = ChargeEffect.name,
            Prefab = ChargeEffect.transform,
            Count = 1,
        };

        yield return new GameResourceEntry
        {
            PoolName = "InGameObject",
            ResourceName = Bullet.name,
            Prefab = Bullet.transform,
            Count = 1,
            ChildEntries = Bullet.GetComponent<BulletBase>().GetPreloadEntries(Character.Element).ToList(),
        };
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());
    }

    private IEnumerator ProcessSkill()
    {
        var pos = new Vector3(Character.transform.position.x, 0, 0) + ChargeEffectOffset;
        var eff = ParticleUtil.Spawn(ParticleCategory.Skill, ChargeEffect, pos, Quaternion.identity, NearLayerName, false);

        var condition = Character.GetCondition(CharacterCondition.SpearThrowSkill);
        condition.SetForceActive(true);
        Character.CharacterController.StopMove();

        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(ChargeDuration));

        condition.SetForceActive(false);

        ParticleUtil.Despawn(eff);

        var bullet = BulletBase.Spawn(
            Controller,
            Bullet,
            Character.transform.position,
            Quaternion.identity,
            new BulletProperty(null, CollisionLayer.Player, new[] { CollisionLayer.Enemy })
            {
                DamageMultiplier = AttackDamage,
                StunDuration = StunDuration,
                Element = CharacterElement.Fire,
                CheckSkillImmune = true,
                SkillDamageLabelType = SkillDamageLabelType,
            });

        CommonUtil.SetLayerInChildren(bullet.gameObject, LayerMask.NameToLayer(NearLayerName));
    }
}
