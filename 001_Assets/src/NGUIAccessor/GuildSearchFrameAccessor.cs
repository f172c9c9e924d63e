using UnityEngine;

/// <summary>
/// Holds references for a guild search frame: slots parent with typed template, a refresh object
/// and a search input with its label and button.
/// </summary>
public class GuildSearchFrameAccessor : MonoBehaviour
{
	public GameObject InnerFrame;
	public GameObject Slots;
	public GuildSearchSlotTemplateAccessor SlotTemplate;
	public GameObject TopFrame;
	/// <summary>
	/// Kept as a plain GameObject, as is Search_SearchButton, rather than UIButton.
	/// </summary>
	public GameObject RefreshButton;
	public GameObject Search;
	public UIInput Search_Input;
	public UILabel Search_Input_Label;
	public GameObject Search_SearchButton;
}
