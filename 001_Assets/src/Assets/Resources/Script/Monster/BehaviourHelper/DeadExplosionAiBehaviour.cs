/*
 * Deals area damage when its monster dies. Up to two sphere trackers of radius Radius are added to
 * the monster's GameObject. Each is created only if its layer list in the descriptor is non-null.
 * OnDead is subscribed to the monster's death event in the constructor. It hits every target each
 * tracker holds at that moment and then spawns the explosion effect.
 */
using GameCommon.Data;

public class DeadExplosionAiBehaviour : MonsterMonoBehaviour
{
	private readonly DeadExplosionBehaviour _desc;
	private readonly TargetTracker _targetTracker;
	private readonly TargetTracker _multiplyDamageTargetTracker;
	public DeadExplosionAiBehaviour(GameMonster monster, DeadExplosionBehaviour desc)
		: base(monster)
	{
		_desc = desc;

		if(_desc.Targets != null)
		{
			var targerLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

			_targetTracker = Go.AddComponent<TargetTracker>();
			_targetTracker.NumberOfTargets = -1;
			_targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Sphere;

			_targetTracker.TargetLayers = targerLayers;
			_targetTracker.Range = new UnityEngine.Vector3(_desc.Radius, _desc.Radius, 0);
		}

		if(_desc.MultiplyDamageTargets != null)
		{
			var targerLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.MultiplyDamageTargets);
			_multiplyDamageTargetTracker = Go.AddComponent<TargetTracker>();
			_multiplyDamageTargetTracker.NumberOfTargets = -1;
			_multiplyDamageTargetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Sphere;
			_multiplyDamageTargetTracker.TargetLayers = targerLayers;
			_multiplyDamageTargetTracker.Range = new UnityEngine.Vector3(_desc.Radius, _desc.Radius, 0);
		}
			

		// Subscribed once per instance here; OnDead does nothing more than hit, so all work
		// happens at the moment of death.
		Monster.OnDeadEvent += OnDead;
	}

	private void OnDead()
	{
		// A tracker left null because its layer list was null is skipped rather than queried.
		if (_targetTracker != null && _targetTracker.AnyTargets())
		{
			foreach (var target in _targetTracker.Targets)
			{
				// Ordinary targets take Damage times the monster's DamageMultiplier; Damage 50
				// with multiplier 1.2 gives 60.
				target.OnHit(Go, new HitInfo { Monster = Monster, Damage = _desc.Damage * Monster.DamageMultiplier, Element = Monster.Element });
			}
		}
		
		if (_multiplyDamageTargetTracker != null && _multiplyDamageTargetTracker.AnyTargets())
		{
			foreach(var target in _multiplyDamageTargetTracker.Targets)
			{
				// These targets are also scaled by the controller's monster HP multiplier: Damage
				// 50, HP multiplier 3 and DamageMultiplier 1.2 give 180. A target matched by both
				// trackers is hit by both loops.
				target.OnHit(Go, new HitInfo { Monster = Monster, Damage = _desc.Damage * Monster.Controller.GetMonsterHpMultiplier() * Monster.DamageMultiplier, Element = Monster.Element });
			}
		}

		// The effect plays whether or not anything was hit, and is skipped when no effect name is
		// set.
		if (!string.IsNullOrEmpty(_desc.ExplosionEffect))
			ParticleUtil.Spawn(ParticleCategory.Monster, _desc.ExplosionEffect, Transform, "Near", false);
	}
}
