/*
 * Key pickup spawned at pos plus the prefab's local offset. Init sets the loot bounce and homing
 * speed; on pickup the loot handling runs and then the controller is told a key was gained.
 */
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class KeyItemDrop : LootItemDrop
{
	public static KeyItemDrop Spawn(GameController controller, Transform prefab, Vector3 pos, bool isBoss, float speed = 1f)
    {
        var iobj = PathologicalGames.PoolManager.Pools["InGameObject"].Spawn(prefab, pos + prefab.localPosition, prefab.localRotation);
        var drop = iobj.GetComponent<KeyItemDrop>();

        drop.SetController(controller);
        drop.Init(isBoss, speed);
        return drop;
	}

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        Controller.OnKeyGained();
    }
}
