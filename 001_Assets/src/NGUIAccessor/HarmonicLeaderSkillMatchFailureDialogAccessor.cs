using UnityEngine;

/// <summary>
/// Holds the icon groups of a failure dialog: five class icons, four skill icons and four element
/// icons, each paired with an Exception sprite.
/// </summary>
public class HarmonicLeaderSkillMatchFailureDialogAccessor : MonoBehaviour
{
	/// <summary>
	/// Five icons here against four in each of the other two groups, so index-based code has to
	/// allow for the different counts.
	/// </summary>
	public GameObject ClassHarmony;
	/// <summary>
	/// Each icon is a GameObject, and its Exception field is a UISprite set on its own.
	/// </summary>
	public GameObject ClassHarmony_Icon1;
	public UISprite ClassHarmony_Icon1_Exception;
	public GameObject ClassHarmony_Icon2;
	public UISprite ClassHarmony_Icon2_Exception;
	public GameObject ClassHarmony_Icon3;
	public UISprite ClassHarmony_Icon3_Exception;
	public GameObject ClassHarmony_Icon4;
	public UISprite ClassHarmony_Icon4_Exception;
	public GameObject ClassHarmony_Icon5;
	public UISprite ClassHarmony_Icon5_Exception;
	/// <summary>
	/// Four skill icons, numbered 1 to 4.
	/// </summary>
	public GameObject SkillHarmony;
	public GameObject SkillHarmony_Icon1;
	public UISprite SkillHarmony_Icon1_Exception;
	public GameObject SkillHarmony_Icon2;
	public UISprite SkillHarmony_Icon2_Exception;
	public GameObject SkillHarmony_Icon3;
	public UISprite SkillHarmony_Icon3_Exception;
	public GameObject SkillHarmony_Icon4;
	public UISprite SkillHarmony_Icon4_Exception;
	/// <summary>
	/// Four element icons, numbered 1 to 4.
	/// </summary>
	public GameObject ElementHarmony;
	public GameObject ElementHarmony_Icon1;
	public UISprite ElementHarmony_Icon1_Exception;
	public GameObject ElementHarmony_Icon2;
	public UISprite ElementHarmony_Icon2_Exception;
	public GameObject ElementHarmony_Icon3;
	public UISprite ElementHarmony_Icon3_Exception;
	public GameObject ElementHarmony_Icon4;
	public UISprite ElementHarmony_Icon4_Exception;
	public UISprite Frame;
}
