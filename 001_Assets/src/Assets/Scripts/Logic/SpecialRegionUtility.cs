/*
 * Makes an NGUI widget follow a slot of a Spine skeleton, and picks the name of the result-screen
 * animation. BindSlotWithGameObject replaces any follower already on the object, makes sure a
 * UIWidget exists, then initializes the follower against a named slot. Each frame the follower
 * copies that slot's alpha and its bone's position, rotation and scale.
 */
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class SpineExternalComponent : MonoBehaviour
{
	private bool _initialized;

	private UISpine _targetSpine;

	private UIWidget _this;

	private Spine.Slot _slot;

	public void Initialize(UISpine spine, string slotName)
	{
		_this = GetComponent<UIWidget>();
		_targetSpine = spine;
		_slot = spine.skeleton.FindSlot(slotName);
		if (_slot == null)
		{
			Debug.LogError("Cannot find slot name " + slotName);
		}
		else
		{
			// The widget stays invisible until the first Update copies the slot's alpha; if the
			// slot lookup fails, Update never runs its body.
			_this.alpha = 0f;
			_initialized = true;
		}
	}

	public void Update()
	{
		if (_initialized)
		{
			// While the Spine object is inactive, the widget is hidden instead of left at its last
			// pose.
			if (!_targetSpine.gameObject.activeInHierarchy)
			{
				_this.alpha = 0f;
				return;
			}
			_this.alpha = _slot.A;
			// Bone coordinates are in skeleton space, so they are multiplied by the UISpine scale
			// to match the widget's local space.
			base.transform.localPosition = new Vector2(_slot.Bone.WorldX, _slot.Bone.WorldY) * _targetSpine.scale;
			base.transform.localRotation = Quaternion.Euler(0f, 0f, _slot.Bone.Rotation);
			base.transform.localScale = new Vector3(_slot.Bone.ScaleX, _slot.Bone.ScaleY);
		}
	}
}
public static class SpineHelper
{
	public static void BindSlotWithGameObject(UISpine spine, string slotName, GameObject go)
	{
		SpineExternalComponent component = go.GetComponent<SpineExternalComponent>();
		if (component != null)
		{
			// Unity's Destroy takes effect at the end of the frame, so the old follower can
			// coexist briefly with the one added below.
			Object.Destroy(component);
		}
		if (go.GetComponent<UIWidget>() == null)
		{
			go.AddComponent<UIWidget>();
		}
		go.AddComponent<SpineExternalComponent>().Initialize(spine, slotName);
	}

	public static string GetResultAnimationName(RegionType region, bool victory = true, UserStageGrade grade = UserStageGrade.None)
	{
		// These region types always use "Victory_S", even when victory is false.
		if (region == RegionType.Tutorial || region == RegionType.Raid || region == RegionType.Extinct)
		{
			return "Victory_S";
		}
		if (!victory)
		{
			return "Defeated";
		}
		string text = grade.GetString();
		// Only a one-character grade string is used, so "A" gives "Victory_A"; an empty or longer
		// string falls back to "Victory_S".
		if (!string.IsNullOrEmpty(text) && text.Length == 1)
		{
			return $"Victory_{text}";
		}
		return "Victory_S";
	}
}
