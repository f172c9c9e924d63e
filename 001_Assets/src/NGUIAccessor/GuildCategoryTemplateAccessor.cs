using UnityEngine;

/// <summary>
/// Holds the offset object and title label of a guild category entry.
/// </summary>
public class GuildCategoryTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UILabel Title;
}
