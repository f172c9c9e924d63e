using UnityEngine;

/// <summary>
/// Holds references for a visit dialog, with two slot templates kept as plain GameObjects and one
/// close button.
/// </summary>
public class FestivalVisitDialogAccessor : MonoBehaviour
{
	/// <summary>
	/// Unlike the typed templates in the other dialogs, both templates here are plain GameObjects.
	/// </summary>
	public GameObject BigSlotTemplate;
	public UIButton ButtonClose;
	public GameObject Comment;
	public CharacterPortrait CharacterPortrait;
	public UILabel CommentLabel1;
	public UILabel CommentLabel2;
	public UILabel TitleLabel;
	public GameObject Slots;
	public GameObject SlotTemplate;
}
