/*
 * Reward row references: a first reward and a regular reward, each with a count label and a
 * ProductSlot, plus a Line sprite and a star template with its root object.
 */
using UnityEngine;

/// <summary>
/// マックス限界報酬テンプレートアクセサ
/// </summary>
public class MaxTranscendedRewardTemplateAccessor : MonoBehaviour
{
	public GameObject FirstReward;
	public UILabel FirstReward_CountLabel;
	public ProductSlot FirstReward_ProductSlot;
	public UISprite Line;
	public GameObject Reward;
	public UILabel Reward_CountLabel;
	public ProductSlot Reward_ProductSlot;
	public GameObject StarsRoot;
	public UISprite StarTemplate;
}
