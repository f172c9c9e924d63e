using UnityEngine;

/// <summary>
/// Holds the offset object, lock sprite, requirement and reward labels, take button and its lock
/// overlay for one package row.
/// </summary>
public class GrowPackageSlotTempalteAccessor : MonoBehaviour
{
	public GameObject Offest;
	public UISprite Lock;
	public UILabel RequireLabel;
	public UILabel RequireNumberLabel;
	public UILabel RewardLabel;
	public UIButton TakeButton;
	public GameObject TakeButtonLock;
}
