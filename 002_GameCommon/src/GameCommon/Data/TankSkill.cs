using Newtonsoft.Json;

namespace GameCommon.Data
{
    // The description of a tank's skill; GetComponentName names the battle behaviour that runs it
    // (a TankSkillBase, "HealTankSkill"), CoreEffect the particle it plays on the core. In the tables
    // a skill names its class in "Type": "Heal", "HealTankSkill" or "HealTankSkillDesc".
    [JsonConverter(typeof(KindJsonConverter), "TankSkillDesc", "Desc")]
    public abstract class TankSkill
    {
        public string CoreEffect;

        public abstract string GetComponentName();
    }
}
