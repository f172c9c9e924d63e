using UnityEngine;

/// <summary>
/// 모든 몬스터 관련 로직을 구성하는 Helper 모듈의 기본 클래스.
/// - OnSpawned, OnDespawned를 사용하기 위해 OnEnable, OnDisable 대신 Enabled를 사용.
/// </summary>
public class MonsterMonoBehaviour
{
	private bool _enabled;
	protected GameMonster Monster;
	protected GameObject Go;
	protected Transform Transform;
	protected MonsterAnimator Animator;

	public MonsterMonoBehaviour(GameMonster monster)
	{
		Monster = monster;
		Go = monster.gameObject;
		Transform = monster.transform;
		Animator = monster.GetComponent<MonsterAnimator>();
	}

	/// <summary>
	/// OnEnable/OnDisable fire only when the value changes; assigning the current value does
	/// nothing.
	/// </summary>
	public bool Enabled { get { return _enabled; } set { if (_enabled == value) return; _enabled = value; if (_enabled) OnEnable(); else OnDisable(); } }

	public virtual void OnSpawned()
	{
	}

	public virtual void OnDespawned()
	{
	}

	public virtual void FixedUpdate()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}
}
