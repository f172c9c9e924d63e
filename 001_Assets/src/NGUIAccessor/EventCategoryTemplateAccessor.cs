using UnityEngine;

/// <summary>
/// Holds the offset object and title label of an event category template entry.
/// </summary>
public class EventCategoryTemplateAccessor : MonoBehaviour
{
    public GameObject Offset;
    public UILabel Title;
}
