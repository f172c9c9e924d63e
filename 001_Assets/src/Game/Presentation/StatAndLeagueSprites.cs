using GameCommon.Data;

// The sprites and value texts of tank stats and endless leagues.
public static class StatAndLeagueSprites
{
    public static string GetIconSpriteName(this TankStatType statType, Tank tank)
    {
        if (statType == TankStatType.SkillLevel && tank != null && tank.Skill != null)
            return "TankSkill_Icon_" + tank.Id;
        return "TankStat_Icon_" + (int)statType;
    }

    // A stat value as the tank page shows it: the skill's value at a skill level, a level, else a rate.
    public static string GetValueString(this TankStatType statType, float value, Tank tank)
    {
        if (statType == TankStatType.SkillLevel)
            return tank != null && tank.Skill != null ? tank.Skill.GetValueString((int)value) : string.Format("Lv.{0}", (int)value);
        return string.Format("{0:0.#%}", value);
    }

    public static string GetSpriteName(this EndlessLeagueType league)
    {
        return string.Format("Icon_League_{0:D2}", (int)league);
    }

    public static string GetSpriteName(this EndlessGuildLeagueType league)
    {
        return string.Format("GuildMark_{0:D2}", System.Math.Max((int)league, 1));
    }
}
