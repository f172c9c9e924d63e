/*
 * Holds the settings a bullet carries: its owner, its own collision layer, the layers it queries
 * and damages, its damage, size and speed multipliers, stun, element, target and motion data. The
 * constructor sets only the owner and the layers, and Copy is used when one bullet spawns others.
 */
using GameCommon.Data;
using UnityEngine;

public class BulletProperty
{
    public GameObject Owner;
    public CollisionLayer Layer;
    public CollisionLayer[] TargetLayers;
    public CollisionLayer[] DamageLayers;
    public float DamageMultiplier = 1;
    public float Scale = 1;
    public float SpeedMultiplier = 1;
    public float StunDuration;
    public CharacterElement Element = CharacterElement.Fire;

    public Targetable SingleTarget;
    public Vector3? TargetPosition;

    public bool CheckSkillImmune;
    public int SkillDamageLabelType;

    public float? LifeTime;
    public BulletMoveSequenceItem[] MoveSequence;
    public float BulletEffectScale = 1;   // 仅对粒子效果产生影响

    public BulletFragment Fragment;

    public int HealDropPointIncrease;	//获得能量左上角显示
    public string WeaponSoundType;

    public BulletProperty(GameObject owner, CollisionLayer layer, params CollisionLayer[] targetLayers)
    {
        Owner = owner;
        Layer = layer;
        TargetLayers = targetLayers;
    }

    public BulletProperty Copy()
    {
        // MemberwiseClone is shallow, so TargetLayers, DamageLayers, SingleTarget and the other
        // references stay shared with the source; only the three fields below are reset.
        var copy = (BulletProperty)MemberwiseClone();

        copy.LifeTime = null;
        copy.MoveSequence = null;
        copy.Fragment = null;

        return copy;
    }
}
