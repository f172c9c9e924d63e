/*
 * Fires a volley only when an enemy is found in a detection box. Load reads spawn offsets and the
 * bullet prefab the same way as the basic form. OnEnable starts a loop that polls each fixed
 * update until the character can attack, the shared cooldown timer is idle and the box query finds
 * an enemy. It then starts the cooldown and spawns every bullet at once.
 */
using Core.Utility;
using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DetectShootingFormBehaviour : ShootingFormBase
{
    public Transform BulletResource;
    public Vector3[] BulletSpawnPos;
    public Vector3[] BulletSpawnRot;

    private GameObject _go;
    private Transform _tf;
    private GameCharacter _gameCharacter;
    private GameObject _gameCharacterGo;
    private DetectShootingForm _desc;
    private float _attackRange;

    protected override void Load(IClassShootingForm desc, GameCharacter character)
    {
        _gameCharacter = character;
        _gameCharacterGo = character.gameObject;
        _desc = (DetectShootingForm)desc;

        // Entry 0 of each spawn is the position and entry 1 the Euler rotation; shorter entries
        // leave zero vectors.
        if (_desc.BulletSpawns != null)
        {
            BulletSpawnPos = new Vector3[_desc.BulletSpawns.Length];
            BulletSpawnRot = new Vector3[_desc.BulletSpawns.Length];

            for (var i = 0; i < _desc.BulletSpawns.Length; ++i)
            {
                if (_desc.BulletSpawns[i].Length > 0)
                {
                    BulletSpawnPos[i] = _desc.BulletSpawns[i][0].ToVector3();
                }

                if (_desc.BulletSpawns[i].Length > 1)
                {
                    BulletSpawnRot[i] = _desc.BulletSpawns[i][1].ToVector3();
                }
            }
        }

        var bulletPrefab = G.ResourceManager.LoadGameResource(_desc.BulletResource, "ShootingSkill");
        // A failed load leaves BulletResource null and the range at 0.
        if (bulletPrefab == null)
        {
            G.Logger.ErrorFormat("슈팅 스킬 프리팹({0}) 로딩에 실패했습니다.", _desc.BulletResource);
            return;
        }
        BulletResource = bulletPrefab;
        _attackRange = BulletResource.GetComponent<BulletBase>().GetEffectiveRange();
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (BulletResource != null)
        {
            // One pooled bullet per spawn point covers a volley, since all bullets spawn in the
            // same step.
            yield return new GameResourceEntry
            {
                PoolName = "InGameObject",
                ResourceName = _desc.BulletResource,
                Prefab = BulletResource,
                Count = BulletSpawnPos.Length,
                ChildEntries = BulletResource.GetComponent<BulletBase>().GetPreloadEntries(_gameCharacter.Element).ToList()
            };
        }
    }

    public override float GetAttackRange()
    {
        return _attackRange;
    }

    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;
    }

    protected void OnEnable()
    {
        StartCoroutine(ProcessAttack());
    }

    private IEnumerator ProcessAttack()
    {
        // The outer loop needs no wait of its own: after a volley the cooldown timer is active, so
        // the inner loop yields until it ends.
        while (_go.activeSelf)
        {
            while (true)
            {
                if (_gameCharacter.CanAttack && !_gameCharacter.AttackCoolDownTimer.Active)
                {
                    // DetectOffset and DetectRange use X for world x and Y for world z: with the
                    // form at the origin, an offset of (0, 10) and a range of (4, 6) give a box
                    // from x -2 to 2 and z 7 to 13.
                    var center = _tf.position + new Vector3(_desc.DetectOffset.X, 0.0f, _desc.DetectOffset.Y);
                    CollisionInfo[] results;
                    int resultCount;
                    CollisionManager.QueryByBox(
                        CollisionLayer.Enemy,
                        center.x - _desc.DetectRange.X * 0.5f,
                        center.z - _desc.DetectRange.Y * 0.5f,
                        center.x + _desc.DetectRange.X * 0.5f,
                        center.z + _desc.DetectRange.Y * 0.5f,
                        1, CollisionPredicate.TargetablePredicate,
                        out results,
                        out resultCount);

                    // Only whether any enemy was found matters here; the results themselves are
                    // not used.
                    if (resultCount > 0) break;
                }

                yield return CoroutineUtil.WaitForFixedUpdate;
            }

            // The cooldown is started right before spawning and scaled by the character's
            // multiplier, so 1.5 with 0.8 gives 1.2 seconds.
            var cooldown = _desc.AttackCooldDown * _gameCharacter.GetCooldownMultiplier();
            _gameCharacter.AttackCoolDownTimer.Start(cooldown);

            for (var i = 0; i < BulletSpawnPos.Length; i++)
            {
                var bullet = BulletBase.Spawn(
                    _gameCharacter.Controller,
                    BulletResource,
                    _gameCharacter.SpawnPoint.position + BulletSpawnPos[i],
                    _gameCharacter.SpawnPoint.rotation * Quaternion.Euler(BulletSpawnRot[i]),
                    new BulletProperty(_gameCharacterGo, _gameCharacter.Collision.Layer, CollisionLayer.Enemy)
                    {
                        DamageMultiplier = _gameCharacter.GetDamageMultiplier(),
                        Element = _gameCharacter.Element,
                        BulletEffectScale = _gameCharacter.GetCondition(CharacterCondition.AttackPower).Active ? G.GameSettings.PlayerPowerUpBulletScale : 1.0f,
                        HealDropPointIncrease = _desc.HealDropPointIncrease
                    });

                // OnFireEvent is sent once per volley, for the first bullet.
                if (i == 0)
                {
                    bullet.OnFireEvent();
                }

                _gameCharacter.TotalShootCount++;
            }
        }
    }
}
