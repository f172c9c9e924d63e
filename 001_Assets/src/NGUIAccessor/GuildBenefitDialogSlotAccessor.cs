using UnityEngine;

/// <summary>
/// Holds the count, description and level labels, divider line and benefit tag object of one
/// benefit row.
/// </summary>
public class GuildBenefitDialogSlotAccessor : MonoBehaviour
{
	public UILabel CoplayCountLabel;
	public UILabel DescLabel;
	public UILabel LevelLabel;
	public UISprite Line;
	public UILabel MemberCountLabel;
	public GameObject TagBenefit;
}
