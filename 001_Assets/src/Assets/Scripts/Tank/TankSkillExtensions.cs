using Core.Utility;
using GameCommon;
using GameCommon.Data;
using Data;

// TankSkillExtensions는 TankSkill의 기능을 확장한 Method들을 모아 놓은 클래스입니다.
// 이 기능의 범위는 Skill의 Kind에 따른 설명 글을 반한 하는 것과 Tank Stat 을 이용한 업그레이드 된 스킬의 값을 반환 하는 것입니다.
public static class TankSkillExtensions
{
    // TankSkill performed에 따른 설명 글 string을 반환합니다.
    public static string GetDescription(this TankSkill skillDesc, short level)
    {
       // Tank에 따른 localization key를 생성한 후
       string skillDescriptionKey = "@TankSkill.Desc." + skillDesc.GetComponentName();
        // 해당 Tank가 어떤 Component의 TankSkill인지 구별 한다 String으로.

        switch (skillDesc.GetComponentName())
        {
            // 만약 HP Heal 탱크라면
            case "HealTankSkill":
                var healTankDesc = ((HealTankSkillDesc)skillDesc);
               // 레벨에 대다른 기본 쿨타임을 출력한다.
                return string.Format(skillDescriptionKey.Str(), healTankDesc.CoolTime[level]);

            // 다른 Component에 해당 된다면
            default:
                // 그냥 쿨타임 없이 출력
                return skillDescriptionKey.Str();
        }
    }

    // 업그레이드 메시지 출력
    public static string GetRaiseString(this TankSkill skillDesc)
    {
        // 만약 complementName이 비어 있다면 아무것도 출력 하지 않는다.
        return string.IsNullOrEmpty(skillDesc.GetComponentName()) ? string.Empty :
            ("@TankSkill.Raise." + skillDesc.GetComponentName()).Str();
    }

    public static string GetRaiseDescription(this TankSkill skillDesc)
    {
        return string.IsNullOrEmpty(skillDesc.GetComponentName()) ? string.Empty :
            ("@TankSkill.RaiseDesc." + skillDesc.GetComponentName()).Str();
    }

    // 스킬 종류에 따라 value 단계의 값 문자열을 반환합니다.
    public static string GetValueString(this TankSkill skillDesc, int value)
    {

        switch (skillDesc.GetComponentName())
        {
            case "ChargedAirWallTankSkill":
                var tank = ((ChargedAirWallTankSkillDesc)skillDesc);
                // 초
                return "{0}초".Format(tank.Duration[value].ToString("##.#"));

            case "HealTankSkill":
                var healTank = ((HealTankSkillDesc)skillDesc);
                // Health 출력
                return string.Format("{0:P0}", healTank.HealRate[value]);

            case "InvincibleTankSkill":
                var invincibleTank = ((InvincibleTankSkillDesc)skillDesc);
                // 초
                return "{0}초".Format(invincibleTank.Duration[value].ToString("##.#"));

            case "PiraticalTankSkill":
                var piraticalTank = ((PiraticalTankSkillDesc)skillDesc);
                // 확률
                return string.Format("{0:P0}", piraticalTank.KeyBonusProbability[value]);

            case "BulldozerTankSkill":
                var bullDozerTank = ((BulldozerTankSkillDesc)skillDesc);
                // 초
                return "{0}초".Format(bullDozerTank.ChargeTime[value].ToString("##.#"));

            case "BigDamageReduceTankSkill":
                var bigDamageReduceTank = ((BigDamageReduceTankSkillDesc)skillDesc);
                // 초
                return "{0}초".Format(bigDamageReduceTank.CoolDown[value].ToString("##.#"));

            default:
                // 그 외에는 빈 문자열을 반환
                return string.Empty;
        }
    }

    public static float GetTankArmor(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.RESIST_ARMOR);
    }

    public static float GetWaveHeal(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.WAVE_HEAL);
    }
    public static short GetSkillLevel(this Tank tank, short level)
    {
        return (short)tank.GetStatValue(level, TankStatType.SKILL_LEVEL);
    }

    public static float GetNearDamageReduce(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.NEAR_DAMAGE_REDUCE);
    }

    // Far Attack Damage Reduce 
    public static float GetFarDamageReduce(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.FAR_DAMAGE_REDUCE);
    }

    public static float GetBigDamageReduce(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.BIG_DAMAGE_REDUCE);
    }

    public static float GetSmallDamageReduce(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.SMALL_DAMAGE_REDUCE);
    }

    public static float GetHpBonus(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.HP_BONUS);
    }

    public static float GetHpDrain(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.HP_DRAIN);
    }

    public static float GetSkillDamageMultiplier(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.SKILL_DAMAGE_MULTIPLIER);
    }

    public static float GetSkillCoolTimeReduce(this Tank tank, short level)
    {
        return tank.GetStatValue(level, TankStatType.SKILL_COOL_TIME_REDUCE);
    }
}
