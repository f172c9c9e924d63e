using UnityEngine;

/// <summary>
/// Holds references for a raid result dialog: confirm button, curtain, success effect, result
/// labels and a reward block.
/// </summary>
public class GameFriendRaidResultDialogAccessor : MonoBehaviour
{
	public UISprite ConfirmButton;
	public UITexture Curtain;
	public UISprite FinishSuccessEffect;
	public GameObject Frame;
	public GameObject Result;
	public UILabel BossHpLabel;
	public UILabel DamageLabel;
	public UILabel RaidNameLabel;
	public UILabel RemainingCountLabel;
	public GameObject Reward;
	/// <summary>
	/// Kept as a plain GameObject, next to a label for the reward value.
	/// </summary>
	public GameObject Reward_ProductSlotPrefab;
	public UILabel Reward_ValueLabel;
	public UILabel TotalDamageLabel;
}
