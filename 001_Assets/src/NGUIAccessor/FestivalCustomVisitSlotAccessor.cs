using UnityEngine;

/// <summary>
/// Holds the day label, frame, icon, product slot and stamp of one visit slot.
/// </summary>
public class FestivalCustomVisitSlotAccessor : MonoBehaviour
{
	public UILabel DayLabel;
	public UISprite Frame;
	public UITexture IconImage;
	public ProductSlot ProductSlot;
	public UISprite Stamp;
}
