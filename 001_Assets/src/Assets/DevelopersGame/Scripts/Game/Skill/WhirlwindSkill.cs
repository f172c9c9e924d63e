/*
 * A skill that pulls monsters within Range toward TargetPosition, stuns them and packs them into
 * free slots along their line to the target. All monsters in range first get a cancel attempt.
 * Immune ones only show an immune effect. The rest, nearest first, are each given a slot and
 * forced there over DragTime. Their stun lasts DragTime plus the first parameter.
 */
using GameCommon.Data;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using PathologicalGames;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/WhirlwindSkill")]
public class WhirlwindSkill : SkillBase
{
    public Vector3 TargetPosition;

    public float Range;

    public float DragTime;

    public float DragRange;

    private float _stuntime;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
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
    }

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            // An optional first parameter is the extra stun time added after the drag.
            _stuntime = Parameters[0];
        }
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, TargetPosition, Quaternion.identity, "Mid");
        }
        GameMonster[] affectMonsters = (from sm in Controller.WaveManager.GetSpawnedMonsters()
                                        where Vector3.Distance(sm.transform.position, TargetPosition) <= Range
                                        select sm).ToArray();
        foreach (GameMonster gm in affectMonsters)
        {
            gm.TryCancelingAction();
        }
        Func<GameMonster, bool> immunePredicate = (GameMonster m) => m.IsImmuneSkill() || m.ImmuneCancelingAction;
        GameMonster[] immuneMonsters = affectMonsters.Where(immunePredicate).ToArray();
        foreach (GameMonster imm in immuneMonsters)
        {
            imm.SpawnImmuneEffect();
        }
        // The nearest monsters are placed first, so they take the slots closest to TargetPosition.
        GameMonster[] monsters = (from sm in affectMonsters
                                  where !immunePredicate(sm)
                                  orderby Vector3.Distance(sm.transform.position, TargetPosition)
                                  select sm).ToArray();
        if (!monsters.Any())
        {
            return;
        }
        // Each monster's collision size and position are saved and its collision is switched off.
        // Once every monster has been placed, the loop below restores these saved values.
        List<Vector2[]> datas = new List<Vector2[]>();
        foreach (GameMonster m in monsters)
        {
            CollisionInstance col = m.Collision;
            datas.Add(new Vector2[2]
            {
                col.Size,
                col.Position
            });
            m.Collision.SetEnable(false);
        }
        foreach (GameMonster monster in monsters)
        {
            Vector3 dir = TargetPosition - monster.transform.position;
            Vector3 dirNormalized = dir.normalized;
            float gap = G.GameSettings.MonsterCollisionGap;
            // The number of slots to try comes from the distance divided by gap + 1. For example,
            // a distance of 10 with gap 1 gives count 5, which tests slots 0 to 5 gaps out from
            // the target. The first empty slot wins; if none is empty, the last slot tried is
            // used.
            int count = (int)(dir.magnitude / (gap + 1f));
            Vector3 pos = Vector3.zero;
            for (int i = 0; i <= count; i++)
            {
                pos = TargetPosition - dirNormalized * gap * i;
                CollisionInfo[] cols;
                int resultCount;
                CollisionManager.QueryByBox(CollisionLayer.Enemy, pos.x - gap * 0.5f, pos.z - gap * 0.5f, pos.x + gap * 0.5f, pos.z + gap * 0.5f, 1, CollisionPredicate.MonsterPredicate, out cols, out resultCount);
                if (resultCount == 0)
                {
                    break;
                }
            }
            monster.SetStun(DragTime + _stuntime, true);
            monster.Movement.StartForceMove(DragTime, Back.EaseInOut, pos - monster.transform.position);
            // Re-enabling the collision and resizing it to the gap at its slot marks that slot as
            // taken for the monsters placed after it.
            monster.Collision.SetEnable(true);
            CollisionManager.SetSize(monster.Collision, gap, gap);
            CollisionManager.SetPosition(monster.Collision, pos);
        }
        for (int j = 0; j < monsters.Length; j++)
        {
            CollisionManager.SetSize(monsters[j].Collision, datas[j][0].x, datas[j][0].y);
            CollisionManager.SetPosition(monsters[j].Collision, datas[j][1].x, datas[j][1].y);
        }
    }
}
