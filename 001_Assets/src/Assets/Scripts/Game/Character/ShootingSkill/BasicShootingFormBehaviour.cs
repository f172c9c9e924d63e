/*
 * Fires volleys of bullets from fixed spawn offsets, either automatically while enabled or through
 * Fire. Load reads spawn positions, rotations and the bullet prefab from the form data. OnEnable
 * starts the auto-fire loop, which waits until the character can attack and the shared cooldown
 * timer is idle before running ProcessFire. Each volley starts the cooldown, picks one random yaw
 * for all its bullets and can space them by AttackInterval.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public class BasicShootingFormBehaviour : ShootingFormBase
{
	public Transform BulletResource;
	public Vector3[] BulletSpawnPos;
	public Vector3[] BulletSpawnRot;
    public BasicShootingForm Desc { get; private set; }

    private GameObject _go;
    private GameCharacter _gameCharacter;
    private GameObject _gameCharacterGo;
    private float _attackRange;

    protected override void Load(IClassShootingForm desc, GameCharacter character)
    {
        _gameCharacter = character;
        _gameCharacterGo = character.gameObject;
        Desc = (BasicShootingForm)desc;

        if (Desc.BulletSpawns != null)
        {
            BulletSpawnPos = new Vector3[Desc.BulletSpawns.Length];
            BulletSpawnRot = new Vector3[Desc.BulletSpawns.Length];

            for (var i = 0; i < Desc.BulletSpawns.Length; ++i)
            {
                // Entry 0 of each spawn is the position and entry 1 the Euler rotation; a missing
                // entry leaves that vector at zero.
                if (Desc.BulletSpawns[i].Length > 0)
                {
                    BulletSpawnPos[i] = Desc.BulletSpawns[i][0].ToVector3();
                }

                if (Desc.BulletSpawns[i].Length > 1)
                {
                    BulletSpawnRot[i] = Desc.BulletSpawns[i][1].ToVector3();
                }
            }
        }

        var bulletPrefab = G.ResourceManager.LoadGameResource(Desc.BulletResource, "ShootingSkill");
        // On a failed load BulletResource stays null and the range stays 0.
        if (bulletPrefab == null)
        {
            G.Logger.ErrorFormat("슈팅 스킬 프리팹({0}) 로딩에 실패했습니다.", Desc.BulletResource);
            return;
        }
        BulletResource = bulletPrefab;
        _attackRange = BulletResource.GetComponent<BulletBase>().GetEffectiveRange();
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (BulletResource != null)
        {
            // One pooled bullet per spawn point covers a volley, plus the bullet's own child
            // entries for this character's element.
            yield return new GameResourceEntry
            {
                PoolName = "InGameObject",
                ResourceName = Desc.BulletResource,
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

    public void Fire()
    {
        // Uses the same guards as the auto-fire loop, except for the party gathering check.
        if (!_gameCharacter.CanAttack || _gameCharacter.AttackCoolDownTimer.Active) return;
        StartCoroutine(ProcessFire());
    }

    protected void Awake()
    {
        _go = gameObject;
    }

    protected void OnEnable()
    {
		// Coroutines stop when the object is deactivated, so each activation starts a fresh loop.
		StartCoroutine(ProcessAutoFire());
    }

    private IEnumerator ProcessAutoFire()
    {
        while (_go.activeSelf)
        {
            while (_gameCharacter.Controller.Party.IsGathering || !_gameCharacter.CanAttack || _gameCharacter.AttackCoolDownTimer.Active)
            {
                yield return CoroutineUtil.WaitForFixedUpdate;
            }

            yield return StartCoroutine(ProcessFire());
        }
    }

    private IEnumerator ProcessFire()
    {
        // The cooldown starts before spawning, so it also covers the interval waits: three bullets
        // with 0.5 second gaps take 1.5 seconds including the wait after the last, leaving 0.5
        // seconds of a 2 second cooldown.
        _gameCharacter.AttackCoolDownTimer.Start(GetAttackCoolDownTime());
        // The same random yaw offset is applied to every bullet of the volley.
        var angleVariation = Random.Range(-Desc.AngleRandomVariation, Desc.AngleRandomVariation);

		for (var i = 0; i < BulletSpawnPos.Length; i++)
		{
            var bullet = BulletBase.Spawn(
                _gameCharacter.Controller,
                BulletResource,
                _gameCharacter.SpawnPoint.position + BulletSpawnPos[i],
                _gameCharacter.SpawnPoint.rotation * Quaternion.Euler(BulletSpawnRot[i]) * Quaternion.Euler(0.0f, angleVariation, 0.0f),
				new BulletProperty(_gameCharacterGo, _gameCharacter.Collision.Layer, CollisionLayer.Enemy)
				{
					DamageMultiplier = _gameCharacter.GetDamageMultiplier(),
					Element = _gameCharacter.Element,
                    BulletEffectScale = _gameCharacter.GetCondition(CharacterCondition.AttackPower).Active ? G.GameSettings.PlayerPowerUpBulletScale : 1.0f,
                    HealDropPointIncrease = Desc.HealDropPointIncrease
				});

			if (Desc.AttachWithBullet)
			{
				bullet.transform.parent = _gameCharacter.SpawnPoint;
			}

			// OnFireEvent is sent only for the first bullet, once per volley.
			if (i == 0)
			{
				bullet.OnFireEvent();
			}

			_gameCharacter.TotalShootCount++;

            if (Desc.AttackInterval > 0f)
            {
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(Desc.AttackInterval));
                // If attacking becomes blocked between shots, the rest of the volley is dropped.
                if (!_gameCharacter.CanAttack) yield break;
            }
		}
	}

    public float GetAttackCoolDownTime()
    {
        // For example, a base cooldown of 1.0 with a multiplier of 0.4 gives 0.4 seconds.
        return Desc.AttackCooldDown * _gameCharacter.GetCooldownMultiplier();
    }
}
