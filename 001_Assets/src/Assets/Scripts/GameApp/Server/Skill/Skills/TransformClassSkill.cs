using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/TransformClassSkill")]
public class TransformClassSkill : SkillBase
{
    public float FireSpeedMultiplier;
    public float AttackPowerMultiplier;
    public CharacterClass TransformClass;
    public ParticleSystem DurationEffect;

    private float _duration;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        yield return new GameResourceEntry
        {
            PoolName = "Particle",
            ResourceName = UseEffect.name,
            Prefab = UseEffect.transform,
            Count = 5,
        };

        yield return new GameResourceEntry
        {
            PoolName = "Particle",
            ResourceName = DurationEffect.name,
            Prefab = DurationEffect.transform,
            Count = 5,
        };
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            _duration = Parameters[0];
        }

        var team = Controller.Party.GetTeam(Character.TeamIndex);
        foreach (var gameChar in team)
        {
            if (gameChar == null)
            {
                continue;
            }

            int groupIndex = (int)TransformClass * 10 + gameChar.Descriptor.ShootingLevel;
            var skillData = ShootingSkill.Table.TryGet(GameCommon.Data.EidHelper.MakeId(GameCommon.Data.EidHelper.Category.ShootingSkill, groupIndex));
            if (skillData == null)
            {
                continue;
            }

            gameChar.LoadShootingSkill(skillData, true);
        }
    }

    protected override void Executed()
    {
        var party = Controller.Party;
        foreach (var c in party.GetCharacters())
        {
            var condition = c.GetCondition(CharacterCondition.AttackSpeed);
            condition.Set(FireSpeedMultiplier, _duration);

            condition = c.GetCondition(CharacterCondition.AttackPower);
            condition.Set(AttackPowerMultiplier, _duration);

            c.Animator.PlayBuff(_duration);
        }

        party.TransformShooterClass(TransformClass, _duration);

        if (UseEffect != null)
        {
            foreach (var gameChar in party.GetCharacters())
            {
                ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, gameChar.transform, NearLayerName);
            }
        }

        if (DurationEffect != null)
        {
            StartCoroutine(
                ParticleUtil.ProcessEveryEmitDuration(
                    DurationEffect,
                    _duration,
                    party.GetCharacters().Select(c => c.transform),
                    t => ParticleUtil.Spawn(ParticleCategory.Skill, DurationEffect, t, NearLayerName)));
        }
    }
}
