/*
 * Marks an object as hittable with a collision size and relays each hit to OnHitEvent subscribers;
 * a hit with no subscribers does nothing.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game/Targetable")]
public class Targetable : MonoBehaviour
{
	public Vector2 CollisionSize;

	public delegate void HitDelegate(GameObject source, HitInfo info);
	public event HitDelegate OnHitEvent;

	public void OnHit(GameObject source, HitInfo info)
	{
		if (OnHitEvent != null)
			OnHitEvent(source, info);
	}
}
