/*
 * Makes a monster fire pooled bullets at the nearest target inside a box-shaped tracker placed in
 * front of it. The constructor unpacks the descriptor's bullet spawn entries into parallel arrays
 * and sizes the tracker. UpdateAction refreshes the in-range flag, and ReadyToAction also requires
 * both the spawn delay timer and the cooldown timer to be idle. ProcessAction starts the cooldown,
 * waits out the back-swing, turns the monster and then spawns one bullet per spawn entry, pausing
 * between shots as each entry asks.
 */
using System.Collections;
using System.Linq;
using PathologicalGames;
using UnityEngine;

public class ShooterAiBehaviour : MonsterAiBehaviour
{

    enum AttackDirectionType
    {
        Target,
        Forward,
    }

    readonly GameCommon.Data.ShooterBehaviour _desc;
    readonly Transform _bulletTemplate;
    /// <summary>
    /// These parallel arrays share one index per spawn entry. They stay null when BulletSpawns is
    /// null, and then ProcessAction spawns no bullets.
    /// </summary>
    readonly Vector3[] _bulletSpawnPos;
    readonly Vector3[] _bulletSpawnRot;
    readonly float[] _attackDelay;

    readonly Vector3[] _bulletRandomRot;

    readonly CollisionLayer[] _targetLayers;
    readonly CollisionLayer[] _damageLayers;
    readonly AttackDirectionType _attackDirection;

    readonly TargetTracker _targetTracker;
    bool _isActionRange = false;

    readonly ActiveTimer _spawnTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    public ShooterAiBehaviour(GameMonster monster, GameCommon.Data.ShooterBehaviour desc)
        : base(monster)
    {
        _desc = desc;

        var bulletPool = PoolManager.Pools["InGameObject"];
        _bulletTemplate = bulletPool.prefabs[_desc.BulletResource];

        if (_desc.BulletSpawns != null)
        {
            _bulletSpawnPos = new Vector3[_desc.BulletSpawns.Length];
            _bulletSpawnRot = new Vector3[_desc.BulletSpawns.Length];
            _attackDelay = new float[_desc.BulletSpawns.Length];

            _bulletRandomRot = new Vector3[_desc.BulletSpawns.Length];

            // Each entry holds up to four vectors in a fixed order: position offset, Euler
            // rotation, delay and random rotation spread. Any vector an entry leaves out stays
            // zero.
            for (var i = 0; i < _desc.BulletSpawns.Length; ++i)
            {
                if (_desc.BulletSpawns[i].Length > 0)
                    _bulletSpawnPos[i] = _desc.BulletSpawns[i][0].ToVector3();
                if (_desc.BulletSpawns[i].Length > 1)
                    _bulletSpawnRot[i] = _desc.BulletSpawns[i][1].ToVector3();
                if (_desc.BulletSpawns[i].Length > 2)
                    _attackDelay[i] = _desc.BulletSpawns[i][2].ToVector3().x;
                if (_desc.BulletSpawns[i].Length > 3)
                    _bulletRandomRot[i] = _desc.BulletSpawns[i][3].ToVector3();
            }
        }

        _targetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);
        if (_desc.DamageTargets != null)
            _damageLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.DamageTargets);
        _attackDirection = (AttackDirectionType)_desc.AttackDirection;

        _targetTracker = Go.AddComponent<TargetTracker>();
        _targetTracker.NumberOfTargets = -1;
        _targetTracker.SortingStyle = TargetTracker.SortingStyles.Nearest;
        _targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Box;
        _targetTracker.TargetLayers = _targetLayers;

        // With two Range entries, width and depth are each drawn between the entries' X and Y
        // values. For example, (2,4) and (4,8) may give (3,0,6). With one entry its values are
        // used directly.
        var range = _desc.Range.Length > 1
            ? new Vector3(UnityEngine.Random.Range(_desc.Range[0].X, _desc.Range[1].X), 0, UnityEngine.Random.Range(_desc.Range[0].Y, _desc.Range[1].Y))
            : new Vector3(_desc.Range[0].X, 0, _desc.Range[0].Y);

        // The tracker gets half the chosen size and is shifted forward by half the depth. For
        // example, a depth of 6 gives a range z of 3 and an offset of 3.
        _targetTracker.Range = range * 0.5f;
        _targetTracker.PerimeterPositionOffset = new Vector3(0, 0, range.z * 0.5f);        

    }

    public override void OnSpawned()
    {
        _isActionRange = false;
        // No attack can start until SpawnAttackDelay has passed. Any cooldown left over from
        // before the spawn is cleared.
        _spawnTimer.Start(_desc.SpawnAttackDelay);
        _coolDownTimer.Stop();
    }

    protected override void UpdateAction()
    {
        _isActionRange = _targetTracker.AnyTargets();
    }

    public override bool IsActionRange()
    {
        // In-range is only reported when HoldOnTargeting is set.
        return _isActionRange && _desc.HoldOnTargeting;
    }

    public override bool ReadyToAction()
    {
        return _isActionRange && _spawnTimer.Active == false && _coolDownTimer.Active == false;
    }

    public override IEnumerator ProcessAction()
    {
        var targets = _targetTracker.Targets.ToArray();
        if (!targets.Any())
        {
            // Clearing the flag keeps ReadyToAction false until the next UpdateAction finds a
            // target.
            _isActionRange = false;
            yield break;
        }

        // 안전장치: 0번 인덱스의 대상을 사용한다.
        var target = targets.First();

        // The cooldown starts before the back-swing, so an attack dropped later still uses the
        // full cooldown. For example, a cooldown of 2 with a multiplier of 0.5 gives 1 second.
        _coolDownTimer.Start(_desc.AttackCoolDown * Monster.CoolDownMultiplier);

        Monster.OnAttackEvent();
        yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.AttackBackSwingTime, Monster.CanAction));

        // The attack is dropped if the monster can no longer act or the target was deactivated
        // during the wait.
        if (!Monster.CanAction())
            yield break;

        if (target.gameObject.activeSelf == false)
            yield break;

        switch (_attackDirection)
        {
            case AttackDirectionType.Target:
                Transform.rotation = Quaternion.LookRotation(target.transform.position - Transform.position);
                break;

            case AttackDirectionType.Forward:
                // This is a fixed world direction and does not depend on the monster's current
                // facing.
                Transform.rotation = Quaternion.LookRotation(-Vector3.forward);
                break;
        }

        for (var i = 0; _bulletSpawnPos != null && i < _bulletSpawnPos.Length; i++)
        {
            // Each axis gets a uniform angle within plus or minus that entry's spread, so a zero
            // spread gives no scatter.
            var randomRot = Quaternion.Euler(
                UnityEngine.Random.Range(-_bulletRandomRot[i].x, _bulletRandomRot[i].x),
                UnityEngine.Random.Range(-_bulletRandomRot[i].y, _bulletRandomRot[i].y),
                UnityEngine.Random.Range(-_bulletRandomRot[i].z, _bulletRandomRot[i].z)
            );

            // The facing, the entry's rotation and the random scatter are combined in that order.
            var bullet = BulletBase.Spawn(Monster.Controller, _bulletTemplate, Transform.position + _bulletSpawnPos[i],
                Transform.rotation * Quaternion.Euler(_bulletSpawnRot[i]) * randomRot,
                new BulletProperty(Go, Monster.Collision.Layer, _targetLayers)
                {
                    DamageLayers = _damageLayers,
                    DamageMultiplier = _desc.BulletDamageMultiplier * Monster.DamageMultiplier,
                    SingleTarget = target,
                    WeaponSoundType = Monster.Descriptor.WeaponSoundType,
                }
            );

            // The fire event is raised once per volley, on the first bullet.
            if (i == 0)
                bullet.OnFireEvent();

            // A delay on the last entry also postpones OnAttackedEvent.
            if (_attackDelay[i] > 0f)
            {
                yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_attackDelay[i]));

                if (!Monster.CanAction())
                    yield break;
            }
        }

        Monster.OnAttackedEvent();
    }

    public override void OnCoolDownMultiplierChanged(float prev, float current)
    {
        if (_coolDownTimer.Active)
            _coolDownTimer.Start(_coolDownTimer.RemainTime * current / prev);
    }
}
