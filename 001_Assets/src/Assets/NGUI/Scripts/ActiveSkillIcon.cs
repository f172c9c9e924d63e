/*
 * Shows a skill's small icon, chosen by the skill id, and hides the base sprite; with no skill,
 * both sprites are hidden.
 */
using UnityEngine;

using GameCommon.Data;

public class ActiveSkillIcon : MonoBehaviour {

	public UISprite BaseIcon;
	public UISprite MainIcon;
	
	public void SetIcon(ActiveSkill s)
	{
		if (s != null)
		{		
			// For example, skill id 12 selects the sprite "SkillIconSmall_12".
			MainIcon.spriteName = string.Format("SkillIconSmall_{0}", s.Id);
			MainIcon.gameObject.SetActive(true);		
			BaseIcon.gameObject.SetActive(false);
		}
		else
		{
			MainIcon.gameObject.SetActive(false);
			BaseIcon.gameObject.SetActive(false);
		}
	}
}
