using UnityEngine;

/// <summary>
/// Holds the member count label, sort drop-down, list frame, slots parent and typed slot template
/// of a member list.
/// </summary>
public class GuildMemberListFrameAccessor : MonoBehaviour
{
	public GameObject DropDownFrame;
	public UILabel MemberCountLabel;
	public SortDropDown SortDropDown;
	public GameObject ListFrame;
	public GameObject Slots;
	public GuildMemberSlotTemplateAccessor SlotTemplate;
}
