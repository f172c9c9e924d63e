/*
 * A summoned ally that marches forward, attacking enemies in a box ahead of it until its lifetime
 * ends or its health runs out. Awake builds the Targetable and timers once, Init then supplies
 * damage and element and shows the HP bar, and OnSpawned resets health, lifetime and the
 * Ally-layer collision each time the object comes from the pool. FixedUpdate either walks or
 * attacks, hits are applied one fixed step late, and death frees collision and bar before
 * returning to the pool five seconds later.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using GameCommon;
using UnityEngine;

/// <summary>
/// 어둠의 뼈다귀
/// </summary>
public class FriendlyWarrior : GameControlObject
{
    public Vector2 CollisionSize;
    public float Hp;
    public float MoveSpeed;
    public Vector2 AttackRange;
    public Vector2 AttackRangeOffset;
    public float AttackCoolDown;
    public float Duration;
    public ParticleSystem AttackEffect;
    
    private GameObject _go;
    private Transform _tf;
    private CharacterAnimator _animator;
    private Targetable _targetable;
    
    private float _attackDamage;
    private GameCommon.Data.CharacterElement _element;
    
    private float _hp;
    private CollisionInstance _collision;
    private ActiveTimer _coolDownTimer;
    private ActiveTimer _lifeTimer;
    private bool _isDead;
    
    public void Init(float attackDamage, GameCommon.Data.CharacterElement element)
    {
        _attackDamage = attackDamage;
        _element = element;
        // The bar shows health as a fraction of Hp clamped at 0, so overkill never shows a
        // negative bar; _hp 30 of Hp 120 shows 0.25.
        Controller.OnShowHpBar(_tf, () => Mathf.Max(_hp, 0.0f) / Hp, GameHpBar.AllyColor, null, Vector2.one, Vector2.zero);
    }
    
    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;
        _animator = GetComponent<CharacterAnimator>();
        _targetable = _go.AddComponent<Targetable>();
        
        _targetable.CollisionSize = CollisionSize;
        _targetable.OnHitEvent += OnDamaged;
        
        _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
        _lifeTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    }
    
    protected void OnSpawned()
    {
        _hp = Hp;
        _coolDownTimer.Stop();
        _lifeTimer.Start(Duration);
        _isDead = false;
        // Created here and removed by OnDespawned; FixedUpdate only touches it while _isDead is
        // false, which holds from here until ProcessDie.
        _collision = CollisionManager.CreateInstance(CollisionLayer.Ally, _go, _tf.position.x, _tf.position.z, CollisionSize.x, CollisionSize.y, _targetable);
        _animator.OnInit();
    }
    
    protected void OnDespawned()
    {
        Controller.OnHideHpBar(_tf);
        if (_collision != null)
        {
            CollisionManager.DeleteInstance(_collision);
            _collision = null;
        }
    }
    
    protected void FixedUpdate()
    {
        if (_isDead)
            return;
        
        if (!_lifeTimer.Active)
        {
            // ProcessDie sets _isDead at once, so this branch starts it a single time.
            StartCoroutine(ProcessDie());
            return;
        }
        
        if (_collision.IsEnable())
        {
            CollisionInfo[] results;
            int resultCount;
            // AttackRange holds half extents and the box is shifted by AttackRangeOffset; at x 2,
            // z 10 with range (1, 3) and offset (0, 2) it spans x 1..3 and z 9..15.
            CollisionManager.QueryByBox(
                CollisionLayer.Enemy,
                _tf.position.x - AttackRange.x + AttackRangeOffset.x,
                _tf.position.z - AttackRange.y + AttackRangeOffset.y,
                _tf.position.x + AttackRange.x + AttackRangeOffset.x,
                _tf.position.z + AttackRange.y + AttackRangeOffset.y,
                -1,
                CollisionPredicate.TargetablePredicate,
                out results,
                out resultCount);
            
            // Walks unless at least one result is a GameMonster that is not skill-immune; other
            // targetables in the box alone never stop it.
            if (resultCount <= 0 || results.Take(resultCount).All(c =>
                c.Go.GetComponent<GameMonster>() == null || c.Go.GetComponent<GameMonster>().IsImmuneSkill()))
            {
                DoMove();
                
                // Past FarMidLayerBorder collision is switched off for good, so afterwards only
                // the else branch runs and the warrior just walks.
                if (_tf.position.z >= G.GameSettings.FarMidLayerBorder && _collision.IsEnable())
                {
                    _collision.SetEnable(false);
                    Controller.OnHideHpBar(_tf);
                }
            }
            else
            {
                if (!_coolDownTimer.Active)
                {
                    // Once any non-immune monster is present, every result in the box is attacked,
                    // not only that monster.
                    DoAttack(results.Take(resultCount).Select(r => r.Targetable));
                }
            }
        }
        else
        {
            DoMove();
        }
    }
    
    private void OnDamaged(GameObject source, HitInfo info)
    {
        if (_isDead)
            return;
        
        if (gameObject.activeSelf)
        {
            StartCoroutine(ProcessDamaged(info));
        }
    }

    private System.Collections.IEnumerator ProcessDamaged(HitInfo info)
    {
        // Damage waits one fixed step, so the checks below see hits applied in between; of two
        // lethal hits in one step only the first starts ProcessDie.
        yield return CoroutineUtil.WaitForFixedUpdate;
        
        if (_hp <= 0)
            yield break;
        
        if (_isDead)
            yield break;
        
        _hp -= info.Damage;
        _animator.PlayHit();
        
        if (_hp <= 0)
        {
            StartCoroutine(ProcessDie());
        }
    }
    
    private System.Collections.IEnumerator ProcessDie()
    {
        // Flagged before any yield so FixedUpdate and OnDamaged stop at once; OnDespawned frees
        // collision and hides the bar during the death wait.
        _isDead = true;
        _animator.PlayDie();
        OnDespawned();
        
        yield return new WaitForSeconds(5.0f);
        
        SpawnPoolUtil.Despawn("InGameObject", _tf);
    }

    private void DoMove()
    {
        var pos = _tf.position;
        
        pos += _tf.forward * MoveSpeed * Time.fixedDeltaTime;
        _tf.position = pos;
        CollisionManager.SetPosition(_collision, pos);
        
        if (pos.z > 300.0f)
        {
            SpawnPoolUtil.Despawn("InGameObject", _tf);
        }
    }
    
    private void DoAttack(IEnumerable<Targetable> targets)
    {
        _coolDownTimer.Start(AttackCoolDown);
        
        foreach (var target in targets)
        {
            target.OnHit(_go, new HitInfo { Damage = _attackDamage, Element = _element, CheckSkillImmune = true });
        }
        
        _animator.PlayAttack();
        
        if (AttackEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, AttackEffect,
                _tf.position + new Vector3(AttackRangeOffset.x, 0.0f, AttackRangeOffset.y), Quaternion.identity, "Mid");
        }
    }
}
