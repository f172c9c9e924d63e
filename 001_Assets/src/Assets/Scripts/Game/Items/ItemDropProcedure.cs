/*
 * Extension methods that scatter drops from the InGameObject pool. ProcessBossDrop is a coroutine
 * that plays the boss death effects, turns enemy bullets with z > 0 into coins, releases timed
 * coins from the boss, plays a final explosion and then drops keys. DropGoldItem turns the stage
 * gold budget into a per-monster count. The Gather methods send active pooled drops, either all of
 * them or loot drops only, homing to the nearest character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

public static class ItemDropProcedure
{
    public static System.Collections.IEnumerator ProcessBossDrop(this GameMonster gm, int keyCount)
    {
        var controller = gm.Controller;
        var tf = gm.transform;

        // Boss Die Vfx.
        var particlePool = PoolManager.Pools["Particle"];
        var diePrefab = particlePool.prefabs["Monster_Boss_Die"].GetComponent<ParticleSystem>();
        ParticleUtil.Spawn(ParticleCategory.Monster, diePrefab, tf.position, Quaternion.identity, "Near", true);

        AudioController.Play("Boss_Exp");

        // 기존 쏘는거 멈출거.
        var goPool = PoolManager.Pools["InGameObject"];
        var gemPrefab = goPool.prefabs["CoinDrop"];

        // The bullets are copied into an array before the loop despawns them.
        var bullets = controller.WaveManager.GetSpawnedBullets().Where(b => b.Collision.Layer == CollisionLayer.Enemy && b.transform.position.z > 0).ToArray();
        var bossDropCount = G.GameSettings.BossDropCount;

        foreach (var bullet in bullets)
        {
            GoldItemDrop.Spawn(controller, gemPrefab, bullet.transform.position, false, 2.5f);
            bullet.OnHitEvent(true);
            bullet.Despawn();
        }

        // The coroutine waits one fixed update after clearing bullets, before the balloon and the
        // timed drops.
        yield return CoroutineUtil.WaitForFixedUpdate;

        var isShowBalloon = string.IsNullOrEmpty(gm.Descriptor.DieComment) == false;
        if (isShowBalloon)
        {
            controller.OnBalloonEnable(gm.Descriptor.DieComment, gm.Descriptor.DieBalloonType);
            controller.OnBalloonUpdate(tf, gm.Descriptor.BalloonOffset.ToVector2());
        }

        // Example: BossLootingTime 5 and 3 drops give (5 - 1) / 4 = 1 s between coins. A looting
        // time of 1 or less gives no wait.
        var intervalTime = Mathf.Max(0, G.GameSettings.BossLootingTime - 1) / (bossDropCount + 1);
        for (var i = 0; i < bossDropCount; ++i)
        {
            yield return controller.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(intervalTime));
            // Each coin appears at the boss position plus BossDropOffset plus a random vector
            // drawn between the two range bounds.
            GoldItemDrop.Spawn(controller, gemPrefab, tf.position + G.GameSettings.BossDropOffset + CommonUtil.RandomVector3Range(G.GameSettings.BossDropOffsetRange[0], G.GameSettings.BossDropOffsetRange[1]), true, 2.5f);
        }

        var expPrefab = particlePool.prefabs["Monster_Boss_Die_Explosion"].GetComponent<ParticleSystem>();
        ParticleUtil.Spawn(ParticleCategory.Monster, expPrefab, tf.position, Quaternion.identity, "Near", true);

        if (isShowBalloon)
            controller.OnBalloonDisable();

        // A half-second pause separates the explosion from the key drop.
        yield return controller.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(0.5f));

        // Key Drop.
        controller.DropKeyItem(tf, keyCount, G.GameSettings.BossDropOffset, 2.5f);
    }

    public static void DropKeyItem(this GameController controller, Transform tf, int count, Vector3 offset, float speed = 1f)
    {
        // A count of zero returns before touching the pool; a negative count also spawns nothing,
        // because the loop does not run.
        if (count == 0)
            return;

        var goPool = PoolManager.Pools["InGameObject"];
        var keyPrefab = goPool.prefabs["KeyDrop"];
        for (var i = 0; i < count; ++i)
            KeyItemDrop.Spawn(controller, keyPrefab, tf.position + offset, false, speed);
    }

    public static void DropGoldItem(this GameController controller, Transform tf)
    {
        var stage = G.GameContext.StageDesc;
        var monsterCount = controller.WaveManager.TotalMonsterCount;

        // Example: a GoldDropCount of 25 over 10 monsters gives 2.5, so each kill drops 2 coins
        // plus a 50% chance of a third, averaging the stage budget.
        var ratio = (float)stage.GoldDropCount / monsterCount;
        var dropCount = Mathf.FloorToInt(ratio);
        if (UnityEngine.Random.value <= (ratio - dropCount))
            ++dropCount;

        DropGoldItem(controller, dropCount, tf);
    }

    public static void DropGoldItem(this GameController controller, int dropCount, Transform tf)
    {
        var goPool = PoolManager.Pools["InGameObject"];
        var coinPrefab = goPool.prefabs["CoinDrop"];

        for (var i = 0; i < dropCount; ++i)
            GoldItemDrop.Spawn(controller, coinPrefab, tf.position, false, 1f);
    }

    public static void GatherAllLootItem(this GameController controller)
    {
        // Loot drops home at speed 2, while GatherAllItem uses 4 for every drop type.
        GatherAllItemInternal(controller, p => p.GetComponent<LootItemDrop>(), 2f);
    }

    public static void GatherAllItem(this GameController controller)
    {
        GatherAllItemInternal(controller, p => p.GetComponent<ItemDrop>(), 4f);
    }

    private static void GatherAllItemInternal(this GameController controller, Func<GameObject, ItemDrop> getItemFunc, float speed)
    {
        var goPool = PoolManager.Pools["InGameObject"];
        foreach (Transform tf in goPool)
        {
            if (tf.gameObject.activeSelf == false)
                continue;

            var itemDrop = getItemFunc(tf.gameObject);
            if (itemDrop == null)
                continue;

            // Characters with disabled collision get a 500 distance penalty, so they are picked
            // only when no enabled character is within that margin. SetTarget leaves drops that
            // are already homing unchanged.
            itemDrop.SetTarget(controller.Party.GetCharacters().OrderBy(c => Vector3.Distance(c.transform.position, itemDrop.transform.position) + (c.Collision.IsEnable() ? 0f : 500f)).First().transform, speed);
        }
    }
}
