/*
 * Makes a monster summon other monsters at configured offsets. ProcessAction starts the cooldown,
 * waits the cast time, checks that the monster ID exists in both the data table and the object
 * pool, and spawns one monster per spawn entry. When MaxSummonCount is positive, summons are
 * tracked, dead ones are pruned each update, and the live count gates ReadyToAction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SummonerAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.SummonerBehaviour _desc;
    readonly Vector3[][] _spawns;
    readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    List<GameMonster> _summonedMonster = new List<GameMonster>();

    public SummonerAiBehaviour(GameMonster monster, GameCommon.Data.SummonerBehaviour desc)
        : base(monster)
    {
        _desc = desc;
        // Each spawn entry becomes a point list: one point is a fixed offset, and two or more
        // define a range.
        _spawns = new Vector3[_desc.MonsterSpawns.Length][];
        for (var i = 0; i < _desc.MonsterSpawns.Length; ++i)
            _spawns[i] = _desc.MonsterSpawns[i].ToVector3Array();
    }

    public override void OnDisable()
    {
        _summonedMonster.Clear();
    }

    protected override void UpdateAction()
    {
        if (_desc.MaxSummonCount > 0 && _summonedMonster.Any())
        {
            _summonedMonster = _summonedMonster
                .Where(sm => sm.IsDead == false)
                .ToList();
        }
    }

    public override bool ReadyToAction()
    {
        if (_coolDownTimer.Active)
            return false;

        // Zero or less means there is no cap.
        if (_desc.MaxSummonCount <= 0)
            return true;

        // The cap is checked before a cast, not per spawn: with a cap of 3, two alive and two
        // spawn entries, one cast leaves four.
        return _summonedMonster.Count < _desc.MaxSummonCount;
    }

    public override IEnumerator ProcessAction()
    {
        _coolDownTimer.Start(_desc.CoolDown);
        Monster.OnAttackEvent();

        yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.CastTime, Monster.CanAction));

        if (!Monster.CanAction())
            yield break;

        if (!GameCommon.Data.Monster.Table.ContainsKey(_desc.MonsterId))
        {
            G.Logger.ErrorFormat("몬스터 정의를 찾을 수 없습니다, {0}", _desc.MonsterId);
            yield break;
        }

        var goPool = PathologicalGames.PoolManager.Pools["InGameObject"];
        Transform monsterPrefab;
        if (goPool.prefabs.TryGetValue(_desc.MonsterId.ToString(), out monsterPrefab) == false)
        {
            G.Logger.ErrorFormat("몬스터 Prefab을 찾을 수 없습니다, {0}", _desc.MonsterId);
            yield break;
        }

        foreach (var spawn in _spawns)
        {
            // Offsets are relative to the summoner; with two or more points, a random vector
            // between the first two is used.
            var spawnPos = spawn.Length > 1 ? CommonUtil.RandomVector3Range(spawn[0], spawn[1]) : spawn[0];
            var monster = GameMonster.Spawn(Monster.Controller, monsterPrefab, Transform.position + spawnPos);
            monster.Movement.StartMovePattern(_desc.MonsterMovePattern);
            if (_desc.MaxSummonCount > 0)
                _summonedMonster.Add(monster);
        }

        Monster.OnAttackedEvent();
    }
}
