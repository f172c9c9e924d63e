using UnityEngine;

/// <summary>
/// Holds the contribution button with its label, sprite and amount label, a deco sprite, reputation
/// label and product slot.
/// </summary>
public class GuildContributionSlotTemplateAccessor : MonoBehaviour
{
	/// <summary>
	/// A plain GameObject; its label, sprite and amount label are exposed as separate fields.
	/// </summary>
	public GameObject ContributionButton;
	public UILabel ContributionButton_Label;
	public UISprite ContributionButton_Sprite;
	public UILabel ContributionButton_AmountLabel;
	public GameObject Deco;
	public UISprite Sprite;
	public UILabel GainReputation;
	public ProductSlot ProductSlot;
}
