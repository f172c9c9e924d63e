/// <summary>
/// Adds a PenetrationResistance component to the monster's object and copies the descriptor's
/// taken-damage rate onto it.
/// </summary>
public class PenetrationResistAiBehaviour : MonsterMonoBehaviour
{
    public PenetrationResistAiBehaviour(GameMonster monster, GameCommon.Data.PenetrationResistBehaviour desc)
        : base(monster)
    {
        var penetrationResist = Go.AddComponent<PenetrationResistance>();
        penetrationResist.TakenDamageRate = desc.TakenDamageRate;
    }
}
