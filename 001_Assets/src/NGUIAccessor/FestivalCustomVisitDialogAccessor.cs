using UnityEngine;

/// <summary>
/// Holds references for a visit dialog; SlotTemplate is typed as the slot accessor so copies of it
/// expose their fields directly.
/// </summary>
public class FestivalCustomVisitDialogAccessor : MonoBehaviour
{
	public UISprite Background;
	public GameObject ContentsPanel;
	public GameObject Slots;
	public FestivalCustomVisitSlotAccessor SlotTemplate;
	public UILabel TitleLabel;
	public UITexture InnerBackground;
}
