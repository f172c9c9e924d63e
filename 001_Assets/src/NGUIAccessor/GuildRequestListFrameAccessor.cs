using UnityEngine;

/// <summary>
/// Holds the drop-down frame, waiting count label, list frame, slots parent and typed slot template
/// of a request list.
/// </summary>
public class GuildRequestListFrameAccessor : MonoBehaviour
{
	public GameObject DropDownFrame;
	public UILabel WaitingCountLabel;
	public GameObject ListFrame;
	public GameObject Slots;
	public GuildRequestSlotTemplateAccessor SlotTemplate;
}
