using UnityEngine;

/// <summary>
/// Holds the drop-down frame with its sort control, waiting count, list frame, slots parent and
/// typed slot template of a received-request list.
/// </summary>
public class GuildRequestedListFrameAccessor : MonoBehaviour
{
	public GameObject DropDownFrame;
	public SortDropDown SortDropDown;
	public UILabel WaitingCountLabel;
	public GameObject ListFrame;
	public GameObject Slots;
	public GuildRequestedSlotTemplateAccessor SlotTemplate;
}
