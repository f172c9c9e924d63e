using UnityEngine;

/// <summary>
/// Holds the offset object and title label of a daily category entry.
/// </summary>
public class HordeDailyCategoryTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UILabel Title;
}
