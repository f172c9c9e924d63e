/*
 * A toggle skill. ToggledOn forces the siege-mode condition active, stops the caster's movement,
 * switches to the shooting skill named by ShootingSkillId and attaches a duration effect.
 * ToggledOff releases the condition and restores the shooting skill id from the character's
 * descriptor. OnInit loads the siege shooting skill into the character once, when the table has
 * it. _durationEffInst holds the single live duration effect between the two calls.
 */
using GameCommon.Data;
using UnityEngine;
using ShootingSkill = GameCommon.Data.ShootingSkill;

[AddComponentMenu("Scripts/Game/Skill/SiegeModeSkill")]
public class SiegeModeSkill : SkillBase
{
    /// <summary>
    /// An id missing from ShootingSkill.Table makes OnInit return without loading, while ToggledOn
    /// still passes the id to SetShootingSkill.
    /// </summary>
    public int ShootingSkillId;
    public ParticleSystem DurationEffect;

    private ParticleSystem _durationEffInst;
    
    public override System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1
            };
        }
        
        if (DurationEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = DurationEffect.name,
                Prefab = DurationEffect.transform,
                Count = 1
            };
        }
    }
    
    protected override void OnInit()
    {
        var shootingSkill = ShootingSkill.Table.TryGet(ShootingSkillId);
        if (shootingSkill == null)
        {
            return;
        }
        
        // 점등공격 정보 로딩.
        Character.LoadShootingSkill(shootingSkill, true);
    }

    protected override void ToggledOn()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, Character.transform, "Near", true, true);
        }

        // 충돌 비활성화. 캐릭터 정지.
        var siegeModeCondition = Character.GetCondition(CharacterCondition.SiegeModeSkill);
        siegeModeCondition.SetForceActive(true);
        
        // The caster is stopped once here; nothing in ToggledOff restarts movement.
        Character.CharacterController.StopMove();
        
        // 점등공격 설정.
        Character.SetShootingSkill(ShootingSkillId, true);
        
        // 지속시간 이펙트 설정
        if (DurationEffect != null)
        {
            // A leftover instance is removed first, so toggling on twice never leaves two duration
            // effects attached.
            if (_durationEffInst != null)
            {
                ParticleUtil.Despawn(_durationEffInst);
            }
            // Kept in _durationEffInst so that ToggledOff can remove it.
            _durationEffInst = ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect,
                Character.transform, "Near", true, false);
        }
    }

    protected override void ToggledOff()
    {
        // 충돌 활성화
        var siegeModeCondition = Character.GetCondition(CharacterCondition.SiegeModeSkill);
        siegeModeCondition.SetForceActive(false);
        
        // 점등공격 해제. 기본 캐릭터 점등공격으로 변경
        Character.SetShootingSkill(Character.Descriptor.ShootingSkillId, true);
        
        // The reference is cleared after despawning, so a later toggle does not despawn the same
        // instance a second time.
        if (DurationEffect != null && _durationEffInst != null)
        {
            ParticleUtil.Despawn(_durationEffInst);
            _durationEffInst = null;
        }
    }
}
