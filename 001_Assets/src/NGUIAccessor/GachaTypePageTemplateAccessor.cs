using UnityEngine;

/// <summary>
/// Holds references for one gacha type page: frame images and title, three gacha buttons with their
/// labels, a description block, a promotion block and a slot object.
/// </summary>
public class GachaTypePageTemplateAccessor : MonoBehaviour
{
	public GameObject Frame;
	public UITexture Frame_Background;
	public UITexture Frame_EventBackground;
	public UILabel Frame_Title;
	public GameObject Buttons;
	/// <summary>
	/// The three buttons each come with a description label and a label, and MultipleGachaButton
	/// also has an additional info object.
	/// </summary>
	public UIButton CompletelyGachaButton;
	public UILabel CompletelyGachaButton_Description;
	public UILabel CompletelyGachaButton_Label;
	public UIButton MultipleGachaButton;
	public GameObject MultipleGachaButton_AdditionalInfo;
	public UILabel MultipleGachaButton_Description;
	public UILabel MultipleGachaButton_Label;
	public UIButton SingleGachaButton;
	public UILabel SingleGachaButton_Description;
	public UILabel SingleGachaButton_Label;
	public GameObject Description;
	public UISprite Description_Background;
	public UISprite Description_Icon;
	public UILabel Description_Label;
	public UILabel Description_SubLabel;
	public GameObject Promotion;
	/// <summary>
	/// Typed as the promotion template accessor, whose own DescLabel, Time and Title fields match
	/// the Promotion_Description_ fields below.
	/// </summary>
	public GachaPromotionSlotTemplateAccessor Promotion_Description;
	/// <summary>
	/// Separate references with nothing here keeping them in step with the accessor fields above.
	/// </summary>
	public UILabel Promotion_Description_DescLabel;
	public GameObject Promotion_Description_Time;
	public UILabel Promotion_Description_Time_Label;
	public GameObject Promotion_Description_Title;
	public UILabel Promotion_Description_Title_Label;
	public UIButton Promotion_DetailButton;
	public GameObject Slot;
}
