/*
 * Builds the player league table once in Awake. It goes from Challenger down to the type above
 * None, starting at y 120 and stepping 44 down per row. Each non-Normal row gets a divider 22
 * units below it and a threshold from EndlessLeagueBoundary. The Normal row reuses entry 0 with
 * other wording.
 */
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using Core.Utility;

public class EndlessLeagueConditionDialog : UiDialog
{
	public GameObject LineTemplate;
	public GameObject NormalSlotTemplate;
	public GameObject NormalRewardsRoot;
	
	private void Awake()
	{
		float off = 120;
		
		// Relies on the league types' integer values between Challenger and None.
		for (EndlessLeagueType type = EndlessLeagueType.Challenger; type > EndlessLeagueType.None; type--) {
			GameObject normalRewardsObj = NGUITools.AddChild(NormalRewardsRoot, NormalSlotTemplate);
			normalRewardsObj.transform.SetLocalPositionY(off);
			var normalRewards = normalRewardsObj.GetComponent<EndlessLeagueConditionSlotAccessor>();
			// The type value is zero-padded to two digits, e.g. "Icon_League_04" for 4.
			normalRewards.LeagueMark.spriteName = string.Format("Icon_League_{0:D2}", (int)type);
            normalRewards.Contents.text = type.Str();
            
            if (type != EndlessLeagueType.Normal)
            {
	            GameObject linObj = NGUITools.AddChild(NormalRewardsRoot, LineTemplate);
	            linObj.transform.SetLocalPositionY(off - 22);
	            // A type value minus 2 gives the boundary index, so value 5 reads index 3. {0:P0}
	            // shows the fraction as a whole percent.
	            normalRewards.Title.text = Nls.Format("기록 상위 {0:P0} 이내", GameRule.Data.EndlessLeagueBoundary[((int)type) - 2]);
            }
            else
            {
	            normalRewards.Title.text = Nls.Format("기록 상위 {0:P0} 이외", GameRule.Data.EndlessLeagueBoundary[0]);
            }
            
			off -= 44;
		}
	}
}
