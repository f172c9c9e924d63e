using UnityEngine;

/// <summary>
/// Holds the name and description labels of a skill info panel.
/// </summary>
public class GameSkillInfoAccessor : MonoBehaviour
{
	public UILabel Desc;
	public UILabel Name;
}
