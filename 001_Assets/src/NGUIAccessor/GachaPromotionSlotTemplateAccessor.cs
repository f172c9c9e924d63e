using UnityEngine;

/// <summary>
/// Holds the description label and the time and title objects, each with its own label.
/// </summary>
public class GachaPromotionSlotTemplateAccessor : MonoBehaviour
{
	public UILabel DescLabel;
	public GameObject Time;
	public UILabel Time_Label;
	public GameObject Title;
	public UILabel Title_Label;
}
