/*
 * Builds a static table of guild leagues once in Awake. It walks from Master down to the type
 * above None. Each row sits 44 units below the previous one, starting at 32, and every row except
 * Normal gets a divider 22 units below it. Non-Normal rows show a top-percentage threshold from
 * EndlessGuildLeagueProportion; Normal shows entry 0 with other wording.
 */
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using Core.Utility;

public class EndlessGuildLeagueConditionDialog : UiDialog
{	
	public GameObject LineTemplate;
	public GameObject NormalSlotTemplate;
	public GameObject NormalRewardsRoot;
	
	private void Awake()
	{
		float off = 32;
		
		// Decrementing the enum steps through every integer value between Master and None.
		for (EndlessGuildLeagueType type = EndlessGuildLeagueType.Master; type > EndlessGuildLeagueType.None; type--) {
			GameObject normalRewardsObj = NGUITools.AddChild(NormalRewardsRoot, NormalSlotTemplate);
			normalRewardsObj.transform.SetLocalPositionY(off);
			var normalRewards = normalRewardsObj.GetComponent<EndlessGuildLeagueConditionSlotAccessor>();
			// D2 zero-pads the type value; for example, 3 gives "GuildMark_03".
			normalRewards.LeagueMark.spriteName = string.Format("GuildMark_{0:D2}", (int)type);
            normalRewards.Contents.text = type.Str();
            
            if (type != EndlessGuildLeagueType.Normal)
            {
	            GameObject linObj = NGUITools.AddChild(NormalRewardsRoot, LineTemplate);
	            linObj.transform.SetLocalPositionY(off - 22);
	            // The array index is the type value minus 2, so a value of 3 reads index 1. P0
	            // prints the fraction as a whole percentage, e.g. 0.1 as 10%.
	            normalRewards.Title.text = Nls.Format("기록 상위 {0:P0} 이내", GameRule.Data.EndlessGuildLeagueProportion[((int)type) - 2]);
            }
            else
            {
	            normalRewards.Title.text = Nls.Format("기록 상위 {0:P0} 이외", GameRule.Data.EndlessGuildLeagueProportion[0]);
            }
            
			// Moves the next row 44 units lower.
			off -= 44;
		}
	}
}
