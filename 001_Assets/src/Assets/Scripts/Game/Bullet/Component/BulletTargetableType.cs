/*
 * Makes a bullet shootable: Awake adds a Targetable whose hit event feeds OnDamaged. Each hit
 * shows an HP bar, if ShowHpBar is set, and queues the damage for the next fixed step. At zero HP
 * or below, the destroy sound plays and the bullet crashes and despawns. HP is set to MaxHp in
 * OnSpawned and to MaxHp times the controller's multiplier in OnInit.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/BulletTargetableType")]
public class BulletTargetableType : MonoBehaviour
{
    public float MaxHp;
    public Vector2 HpBarOffset;
    public bool ShowHpBar = true;
    public Vector2 HpBarScale = Vector2.one;

    public string DestroySound;

    public Targetable Targetable { get; private set; }

    private BulletBase _bulletBase;

    private float _currentHp;

    protected void Awake()
    {
        _bulletBase = GetComponent<BulletBase>();

        Targetable = gameObject.AddComponent<Targetable>();
        Targetable.OnHitEvent += OnDamaged;
    }

    protected void OnSpawned()
    {
        _currentHp = MaxHp;
    }

    protected void OnInit()
    {
        Targetable.CollisionSize = _bulletBase.GetCurrentCollisionSize();
        _currentHp = GetActualMaxHp();
    }

    protected void OnDespawned()
    {
        _bulletBase.Controller.OnHideHpBar(transform);
    }

    private float GetActualMaxHp()
    {
        return MaxHp * _bulletBase.Controller.GetBulletHpMultiplier();
    }

    private void OnDamaged(GameObject source, HitInfo info)
    {
        StartCoroutine(ProcessDamaged(info));

        if (ShowHpBar)
        {
            // The bar reads HP through a lambda, so it follows later damage. Negative HP is
            // clamped to 0; for example, 30 of 60 shows 0.5.
            _bulletBase.Controller.OnShowHpBar(transform, () => Mathf.Max(_currentHp, 0) / GetActualMaxHp(),
                GameHpBar.DefaultColor, new ActiveTimer(TimerUpdateType.Update, G.GameSettings.MonsterHpShowDuration),
                HpBarScale, HpBarOffset);
        }
    }

    private IEnumerator ProcessDamaged(HitInfo info)
    {
        yield return CoroutineUtil.WaitForFixedUpdate;

        // 此时可能会被销毁
        if (_currentHp <= 0)
        {
            yield break;
        }

        _currentHp -= info.Damage;

        if (_currentHp <= 0)
        {
            CommonUtil.PlayAudio(DestroySound);
            _bulletBase.OnCrashEvent();
            _bulletBase.Despawn();
        }
    }
}
