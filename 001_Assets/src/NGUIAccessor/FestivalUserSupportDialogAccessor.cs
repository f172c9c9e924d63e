using UnityEngine;

/// <summary>
/// Holds references for a support dialog: background sprites, description labels, a portrait panel,
/// and a slots parent with a typed slot template.
/// </summary>
public class FestivalUserSupportDialogAccessor : MonoBehaviour
{
	public UISprite Background;
	public UISprite Background_InnerBackground;
	public GameObject Message;
	public UILabel Message_DescLabel;
	public UILabel Message_SubDescLabel;
	public GameObject Panel;
	public CharacterPortrait CharacterPortrait;
	public GameObject Slots;
	/// <summary>
	/// Typed as the slot accessor, so each copy made from it exposes its own slot fields.
	/// </summary>
	public FestivalUserSupportSlotAccessor SlotTemplate;
	public UILabel TitleLabel;
}
