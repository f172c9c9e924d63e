using UnityEngine;

/// <summary>
/// Holds references for a package dialog: a portrait panel, buy button with back and front labels,
/// price labels, message and tip labels, and a reward list with a typed slot template.
/// </summary>
public class GrowPackageDialogAccessor : MonoBehaviour
{
	public GameObject CharacterPanel;
	public CharacterPortrait CharacterPortrait;
	public GameObject Contents;
	public UIButton BuyButton;
	/// <summary>
	/// The buy button has two labels, LabelBack and LabelFront, which are set separately.
	/// </summary>
	public UILabel BuyButton_LabelBack;
	public UILabel BuyButton_LabelFront;
	public GameObject Description;
	public UILabel Description_PriceLabel;
	public UILabel Description_SumRubyLabel;
	public UILabel MsgLabel;
	public GameObject RewardList;
	public GameObject Slots;
	/// <summary>
	/// Typed as the slot accessor, so each row copied from it exposes lock, requirement, reward and
	/// take button fields.
	/// </summary>
	public GrowPackageSlotTempalteAccessor SlotTemplate;
	public UILabel TipLabel;
}
