/*
 * Runs the player's core: its hit points, the damage it takes, healing and regeneration, its tank
 * skills, and pushing ground enemies off its front edge. Create adds the component, sets the
 * controller and calls Init. Init works out MaxHp from leader skills and tank data, hooks the
 * Targetable hit event and builds the tank skills. A hit first reaches OnDamaged, which drops
 * repeat hits from the same bullet prefab within one fixed step. The ProcessDamaged coroutine then
 * applies the reduction chain, and the skills' OnDamaged hooks can adjust the result. FixedUpdate
 * clears that per-step filter, updates or fires the skills and resolves overlaps with enemies.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameCommon.Data;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AddComponentMenu("Scripts/Game/GameCore")]
public class GameCore : GameControlObject
{
    private GameObject _go;

    private Transform _tf;

    private Targetable _targetable;

    private CollisionInstance _collision;

    /// <summary>
    /// Instance IDs of bullet prefabs that have already hit during the current fixed step.
    /// FixedUpdate empties it, so each qualifying prefab deals damage at most once per step.
    /// </summary>
    private readonly HashSet<int> _bulletMaskList = new HashSet<int>();

    private readonly ConditionItemSet<CoreCondition> _condition = new ConditionItemSet<CoreCondition>();

    private readonly List<TankSkillBase> _tankSkillBehaviours = new List<TankSkillBase>();

    public ObscuredInt MaxHp { get; private set; }

    public ObscuredInt Hp { get; private set; }

    /// <summary>
    /// Running total of HP restored. Init and Revive each count a full MaxHp, and the heal paths
    /// count only the HP actually gained after capping at MaxHp.
    /// </summary>
    public ObscuredInt TotalCoreHeal { get; private set; }

    public ObscuredInt TotalCoreDamage { get; private set; }

    public bool InvincibleEnabled { get; set; }

    public bool IndestructibleEnabled { get; set; }

    public ConditionItem<CoreCondition> GetCondition(CoreCondition type)
    {
        return _condition.GetItem((int)type);
    }

    public static GameCore Create(GameObject go, GameController controller)
    {
        GameCore gameCore = go.AddComponent<GameCore>();
        gameCore.SetController(controller);
        gameCore.Init();
        return gameCore;
    }

    /// <summary>
    /// Lazily evaluated, so the tank skill entries reflect _tankSkillBehaviours as it stands when
    /// the sequence is enumerated. This means it needs Init to have run first.
    /// </summary>
    public IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        string particleName = string.Format("Tank_Collapse_{0}", G.GameContext.TankId);
        yield return new GameResourceEntry
        {
            PoolName = "Particle",
            ResourceName = particleName,
            Prefab = G.ResourceManager.LoadGameResource(particleName, "GameParticle"),
            Count = 15
        };
        foreach (GameResourceEntry entry in from t in _tankSkillBehaviours
                                            from r in t.GetPreloadEntries()
                                            select r)
        {
            yield return entry;
        }
    }

    private void Init()
    {
        List<LeaderSkillItem> leaderSkills = new List<LeaderSkillItem>();
        // Slot 0 is the player's own leader. Slot 4 adds leader skills only when a user context
        // exists and the co-play uid is in its friend list.
        if (G.GameContext.Members[0].CharacterId != 0)
        {
            LeaderSkillItem[] leaderSkill = G.GameContext.Members[0].GetLeaderSkillItems();
            if (leaderSkill != null)
            {
                leaderSkills.AddRange(leaderSkill);
            }
        }
        if (G.Uc != null && G.GameContext.Members[4].CharacterId != 0)
        {
            int coplayUid = G.GameContext.CoplayFriendUid;
            if (G.Uc.Friends.ContainsKey(coplayUid))
            {
                LeaderSkillItem[] leaderSkill2 = G.GameContext.Members[4].GetLeaderSkillItems();
                if (leaderSkill2 != null)
                {
                    leaderSkills.AddRange(leaderSkill2);
                }
            }
        }
        bool guideMode = G.GameContext.StageDesc.Id == EidTable.Stage.IntroStage;
        // Core HP is derived from the collected leader skills, user level, tank id and tank level,
        // and the intro stage passes guide mode.
        int coreHp = GameRule.Data.GetCoreHp(leaderSkills.ToArray(), G.GameContext.UserLevel, G.GameContext.TankId, G.GameContext.TankLevel, guideMode);
        MaxHp = coreHp;
        TotalCoreDamage = 0;
        Hp = MaxHp;
        // Init counts the starting MaxHp as healing, so TotalCoreHeal begins equal to MaxHp.
        TotalCoreHeal = MaxHp;
        IndestructibleEnabled = G.GameContext.StageDesc.TankIndestructible;
        _go = base.gameObject;
        _tf = base.transform;
        Vector2 collisionSize = G.GameSettings.TankCollisionSize;
        _targetable = _go.AddComponent<Targetable>();
        _targetable.OnHitEvent += OnDamaged;
        _targetable.CollisionSize = collisionSize;
        _collision = CollisionManager.CreateInstance(CollisionLayer.Core, _go, _tf.position.x, _tf.position.z, collisionSize.x, collisionSize.y, _targetable);
        InitTankSkills();
        float regenPower = 0f;
        // Regen power adds the buff value plus the item's AttackBonusFactor for every leader skill
        // carrying REGEN_CORE_HP. For example, coreHp 1000 with a total power of 0.02 starts a
        // regen of 20 HP per second.
        foreach (LeaderSkillItem item in leaderSkills)
        {
            LeaderBuffItem buffItem = item.LeaderSkill.GetBuffItem(LeaderBuffType.REGEN_CORE_HP);
            if (buffItem != null)
            {
                regenPower += buffItem.Value + item.AttackBonusFactor;
            }
        }
        if (regenPower > 0f)
        {
            RegenHp(Mathf.FloorToInt(coreHp * regenPower));
        }
        Controller.OnCoreHpChanged(MaxHp, Hp);
    }

    private void InitTankSkills()
    {
        _tankSkillBehaviours.Clear();
        Tank tank = G.GameContext.Tank;
        if (tank.Skill == null)
        {
            return;
        }
        // The skill class is looked up by the name the skill descriptor returns and built through
        // reflection. Its constructor is called with (GameCore, skill descriptor, short level).
        Assembly assembly = Assembly.GetExecutingAssembly();
        Type tankSkillBehaviourType = assembly.GetType(tank.Skill.GetComponentName());
        short level = tank.GetSkillLevel(G.GameContext.TankLevel);
        TankSkillBase tankSkillBehaviour = Activator.CreateInstance(tankSkillBehaviourType, this, tank.Skill, level) as TankSkillBase;
        // A null result here means the created object is not a TankSkillBase. The error is logged
        // and the core runs without a tank skill.
        if (tankSkillBehaviour == null)
        {
            G.Logger.Error("tank skill 생성에 실패했습니다, " + tank.Skill.GetComponentName());
        }
        else
        {
            _tankSkillBehaviours.Add(tankSkillBehaviour);
        }
    }

    public void Revive()
    {
        Hp = MaxHp;
        // A revive refills HP to MaxHp and adds a full MaxHp to TotalCoreHeal, whatever HP was
        // left.
        TotalCoreHeal += Hp;
        Controller.OnCoreHpChanged(MaxHp, Hp);
        foreach (TankSkillBase tankSkillBehaviour in _tankSkillBehaviours)
        {
            tankSkillBehaviour.OnRevive();
        }
    }

    /// <summary>
    /// Heals a fraction of MaxHp, floored, and does nothing when the object is inactive, the core
    /// is dead or percent is not positive. For example, MaxHp 1000, Hp 950 and percent 0.1 give
    /// heal 100, capped to Hp 1000. TotalCoreHeal grows by 50 while OnCoreHeal still reports 100.
    /// </summary>
    public void HealByMaxHpPercent(float percent, float? duration = null)
    {
        if (!_go.activeSelf)
        {
            return;
        }
        if (Hp <= 0)
        {
            return;
        }
        if (percent <= 0f)
        {
            return;
        }
        ObscuredInt lastHp = Hp;
        int heal = Mathf.FloorToInt((float)MaxHp * percent);
        Hp += heal;
        Hp = (ObscuredInt)Mathf.Min((int)Hp, MaxHp);
        TotalCoreHeal += Hp - lastHp;
        Controller.OnCoreHeal(heal, duration);
        Controller.OnCoreHpChanged(MaxHp, Hp);
    }

    /// <summary>
    /// Works like HealByMaxHpPercent, but the base is the level-only core HP from
    /// GetCoreHpWithoutMutiplierBonus rather than MaxHp. The result is still capped at MaxHp.
    /// </summary>
    public void HealByBodyHpPercent(float percent)
    {
        if (!_go.activeSelf)
        {
            return;
        }
        if (Hp <= 0)
        {
            return;
        }
        if (percent <= 0f)
        {
            return;
        }
        ObscuredInt lastHp = Hp;
        int bodyHp = GameRule.Data.GetCoreHpWithoutMutiplierBonus(G.GameContext.UserLevel);
        int heal = Mathf.FloorToInt(bodyHp * percent);
        Hp += heal;
        Hp = (ObscuredInt)Mathf.Min((int)Hp, MaxHp);
        TotalCoreHeal += Hp - lastHp;
        Controller.OnCoreHeal(heal);
        Controller.OnCoreHpChanged(MaxHp, Hp);
    }

    public void ShowWaveSkipEffect(float duration)
    {
        StartCoroutine(ProcessShowWaveSkipEffect(duration));
    }

    private IEnumerator ProcessShowWaveSkipEffect(float duration)
    {
        SpawnPool particlePool = PoolManager.Pools["Particle"];
        ParticleSystem particlePrefab = particlePool.prefabs["EndlessWaveSkipEffect"].GetComponent<ParticleSystem>();
        ParticleSystem eff = ParticleUtil.Spawn(ParticleCategory.Skill, particlePrefab, base.transform, null, false, true);
        // The effect is held for the requested duration, but no longer than the particle prefab's
        // longest life, and then despawned.
        duration = Mathf.Min(duration, ParticleUtil.GetMaxLifeDuration(particlePrefab));
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(duration));
        ParticleUtil.Despawn(eff);
    }

    /// <summary>
    /// Each call starts another coroutine that never ends, so repeated calls stack their heal
    /// rates.
    /// </summary>
    public void RegenHp(int healPerSec)
    {
        StartCoroutine(ProcessHpRegen(healPerSec));
    }

    public void SetDefense(float duration, float armorRate = 0.5f)
    {
        ConditionItem<CoreCondition> item = GetCondition(CoreCondition.Defense);
        bool active = item.Active;
        // A new defense is ignored while the current one still has at least as much time left. The
        // armor rate is not compared, so a weaker, longer defense can replace a stronger one.
        if (active && item.RemainTime >= duration)
        {
            return;
        }
        item.Set(armorRate, duration);
    }

    protected void FixedUpdate()
    {
        // Clearing first makes the bullet-prefab filter in OnDamaged apply per fixed step.
        _bulletMaskList.Clear();
        ProcessCheckTankSkill();
        ProcessCollision();
    }

    /// <summary>
    /// Fires every tank skill at once, skipping the Active and CanExecute checks that
    /// ProcessCheckTankSkill applies.
    /// </summary>
    public void ForceExecuteTankSkill()
    {
        foreach (TankSkillBase tankSkillBehaviour in _tankSkillBehaviours)
        {
            Controller.OnTankSkillUsed(tankSkillBehaviour.TankSkill);
            tankSkillBehaviour.OnExecute();
        }
    }

    public void ProcessTankSkillOnWaveStart()
    {
        foreach (TankSkillBase tankSkillBehaviour in _tankSkillBehaviours)
        {
            Controller.OnTankSkillUsed(tankSkillBehaviour.TankSkill);
            tankSkillBehaviour.OnWaveStart();
        }
    }

    private void ProcessCheckTankSkill()
    {
        if (Hp <= 0)
        {
            return;
        }
        foreach (TankSkillBase tankSkillBehaviour in _tankSkillBehaviours)
        {
            if (tankSkillBehaviour.Active())
            {
                tankSkillBehaviour.OnUpdate();
                // CanExecute may change the skill's state. ChargedAirWallTankSkill, for example,
                // spends its stored damage there, so it is only called once per step for an active
                // skill.
                if (tankSkillBehaviour.CanExecute())
                {
                    Controller.OnTankSkillUsed(tankSkillBehaviour.TankSkill);
                    tankSkillBehaviour.OnExecute();
                }
            }
        }
    }

    /// <summary>
    /// Passes the damage through each active skill in turn. A skill returning a value replaces the
    /// damage for the skills after it, and null leaves it unchanged.
    /// </summary>
    private int ProcessTankSkillOnDamaged(HitInfo info, int finalDamage)
    {
        foreach (TankSkillBase tankSkillBehaviour in _tankSkillBehaviours)
        {
            if (tankSkillBehaviour.Active())
            {
                int? num = tankSkillBehaviour.OnDamaged(info, finalDamage);
                if (num.HasValue)
                {
                    finalDamage = num.Value;
                }
            }
        }
        return finalDamage;
    }

    private void ProcessCollision()
    {
        if (!_collision.IsEnable())
        {
            return;
        }
        if (Hp <= 0)
        {
            return;
        }
        CollisionInfo[] results;
        int resultCount;
        // Flying monsters are not pushed. Ground monsters whose back edge overlaps the core's
        // front edge along z are moved forward.
        CollisionManager.QueryByBox(CollisionLayer.Enemy, _collision.Bounds, -1, CollisionPredicate.TargetablePredicate, out results, out resultCount);
        for (int i = 0; i < resultCount; i++)
        {
            GameObject go = results[i].Go;
            GameMonster monster = go.GetComponent<GameMonster>();
            if (!(monster == null))
            {
                if (monster.Descriptor.Flying)
                {
                    continue;
                }
                Targetable targetable = results[i].Targetable;
                // zDiff is the core's front z plus half its depth, minus the monster's back edge.
                // For example, core z 0 with depth 4 gives a front edge at 2. A monster at z 3
                // with depth 4 has its back edge at 1, so zDiff is 1. The monster moves to z 3.91
                // and keeps a 0.09 overlap, which stays under the 0.1 tolerance on later steps.
                float zDiff = base.transform.position.z + _targetable.CollisionSize.y * 0.5f - (monster.Position.z - targetable.CollisionSize.y * 0.5f);
                if (!(zDiff <= 0.1f))
                {
                    monster.Position = new Vector3(monster.Position.x, monster.Position.y, monster.Position.z + zDiff - 0.09f);
                }
            }
        }
    }

    private void OnDamaged(GameObject source, HitInfo info)
    {
        if (!_go.activeSelf)
        {
            return;
        }
        if (source != null)
        {
            BulletBase bullet = info.Bullet;
            // Only bullets whose target layers include Player go through the per-step prefab
            // filter. Every other hit is always queued.
            if (bullet != null && bullet.Property.DamageLayers != null && bullet.Property.TargetLayers.Any((CollisionLayer l) => l == CollisionLayer.Player))
            {
                GameObject prefab = PoolManager.Pools["InGameObject"].GetPrefab(source);
                int prefabId = prefab.GetInstanceID();
                if (_bulletMaskList.Contains(prefabId))
                {
                    return;
                }
                _bulletMaskList.Add(prefabId);
            }
        }
        StartCoroutine(ProcessDamaged(source, info));
    }

    private IEnumerator ProcessDamaged(GameObject source, HitInfo info)
    {
        // Damage is applied one fixed step later and only if the result state is not set, the core
        // is not invincible and HP is still above zero.
        yield return CoroutineUtil.WaitForFixedUpdate;
        if (Controller.ResultState)
        {
            yield break;
        }
        if (InvincibleEnabled)
        {
            yield break;
        }
        if (Hp <= 0)
        {
            yield break;
        }
        Vector3? hitPosition = info.HitPosition;
        Vector3 offset;
        if (hitPosition.HasValue && source != null)
        {
            Vector3? hitPosition2 = info.HitPosition;
            offset = hitPosition2.Value - source.transform.position;
        }
        else
        {
            offset = Vector3.zero;
        }
        ConditionItem<CoreCondition> invincibleCondition = GetCondition(CoreCondition.Invincible);
        // Under the Invincible condition the hit is still reported with the raw damage and 0 final
        // damage, and HP does not change.
        if (invincibleCondition.Active)
        {
            Controller.OnCoreHit(source != null ? source.transform : transform, MaxHp, info.Bullet, offset, Mathf.FloorToInt(info.Damage), 0);
            yield break;
        }
        Tank tank = G.GameContext.Tank;
        ConditionItem<CoreCondition> defenseCondition = GetCondition(CoreCondition.Defense);
        int lastHp = Hp;
        // The chain runs in this order: defense rate (default 0.5), wave multiplier, stage
        // multiplier, tank armor with a floor of 1, then near or far reduction, big-hit and
        // small-hit reduction, and indestructible scaling. For example, 200 raw damage with active
        // defense 0.5 and armor 0.2 becomes 100, then 80.
        float damage = (defenseCondition.Active ? (info.Damage * (1f - defenseCondition.GetValueOrDefault(0.5f))) : info.Damage);
        damage *= Controller.WaveManager.GetWaveCoreDamageMultiply();
        damage *= G.GameContext.StageDesc.GetTankDamageTakenMultiplier();
        damage = Math.Max(damage - damage * tank.GetTankArmor(G.GameContext.TankLevel), 1f);
        float nearDamageReduce = tank.GetNearDamageReduce(G.GameContext.TankLevel);
        if (nearDamageReduce > 0f && info.IsNearDamage)
        {
            damage *= 1f - nearDamageReduce;
            Controller.OnTankStatUsed(TankStatType.REDUCE_NEAR_DAMAGE);
        }
        float farDamageReduce = tank.GetFarDamageReduce(G.GameContext.TankLevel);
        if (farDamageReduce > 0f && !info.IsNearDamage)
        {
            damage *= 1f - farDamageReduce;
            Controller.OnTankStatUsed(TankStatType.REDUCE_FAR_DAMAGE);
        }
        // Only the part above the threshold is reduced. For example, MaxHp 1000 with ratio 0.1
        // gives a threshold of 100. Damage 300 with a reduce rate of 0.5 becomes 300 - 0.5 * 200 =
        // 200.
        float bigDamageThreshold = (int)MaxHp * G.GameSettings.BigDamageRatio;
        float bigDamageReduce = tank.GetBigDamageReduce(G.GameContext.TankLevel);
        if (bigDamageReduce > 0f && damage > bigDamageThreshold)
        {
            damage -= bigDamageReduce * (damage - bigDamageThreshold);
            Controller.OnTankStatUsed(TankStatType.REDUCE_BIG_DAMAGE);
        }
        float smallDamageThreshold = (int)MaxHp * G.GameSettings.SmallDamageRatio;
        float smallDamageReduce = tank.GetSmallDamageReduce(G.GameContext.TankLevel);
        if (smallDamageReduce > 0f && damage < smallDamageThreshold)
        {
            damage *= 1f - smallDamageReduce;
            Controller.OnTankStatUsed(TankStatType.REDUCE_SMALL_DAMAGE);
        }
        if (IndestructibleEnabled)
        {
            damage = GetIndestructibleDamage(damage);
        }
        int finalDamage = Mathf.FloorToInt(damage);
        finalDamage = ProcessTankSkillOnDamaged(info, finalDamage);
        Hp -= finalDamage;
        // When HP drops below zero, only the HP that was left counts toward TotalCoreDamage. For
        // example, with lastHp 30 and finalDamage 80, it adds 30.
        TotalCoreDamage += ((!(Hp < 0)) ? finalDamage : lastHp);
        if (defenseCondition.Active)
        {
            Controller.OnCoreHit(source != null ? source.transform : transform, MaxHp, info.Bullet, offset, Mathf.FloorToInt(info.Damage), finalDamage);
        }
        else
        {
            Controller.OnCoreHit(source != null ? source.transform : transform, MaxHp, info.Bullet, offset, finalDamage);
        }
        Controller.OnCoreHpChanged(MaxHp, Hp);
        if (!string.IsNullOrEmpty(info.WeaponSoundType))
        {
            CommonUtil.PlayAudio("Wall_" + info.WeaponSoundType + "Hit");
        }
        else
        {
            CommonUtil.PlayAudio("Wall_Hit");
        }
        // In dev test mode, HP is refilled after the hit has been reported, so the destroy check
        // below does not fire.
        if (G.GameContext.DevTestMode != null)
        {
            Hp = MaxHp;
        }
        if (Hp <= 0)
        {
            Controller.OnCoreDestroyed();
        }
    }

    private IEnumerator ProcessHpRegen(int healPerSec)
    {
        while (true)
        {
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(1f));
            // Dead cores skip the heal but the loop keeps running, so regeneration resumes after
            // Revive.
            if (Hp <= 0)
            {
                continue;
            }
            ObscuredInt lastHp = Hp;
            Hp = (ObscuredInt)Mathf.Min((int)Hp + healPerSec, MaxHp);
            TotalCoreHeal += Hp - lastHp;
            Controller.OnCoreHpChanged(MaxHp, Hp);
        }
    }

    /// <summary>
    /// Scales the damage by how much HP would be left after it. Above 500 the damage is unchanged,
    /// above 250 it is halved, above 100 it is quartered and above 50 it is cut to a tenth.
    /// Otherwise it becomes 0. For example, Hp 600 and damage 200 leave 400, so 100 is dealt. Hp
    /// 100 and damage 80 leave 20, so nothing is dealt.
    /// </summary>
    private float GetIndestructibleDamage(float damage)
    {
        float residue = (int)Hp - damage;
        if (residue > 500f)
        {
            return damage;
        }
        if (residue > 250f)
        {
            return damage * 0.5f;
        }
        if (residue > 100f)
        {
            return damage * 0.25f;
        }
        if (residue > 50f)
        {
            return damage * 0.1f;
        }
        return 0f;
    }
}
