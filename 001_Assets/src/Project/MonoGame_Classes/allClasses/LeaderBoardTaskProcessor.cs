/*
 * Submits the main team's attack power to a leaderboard: Google Play when that sign-in is active
 * and a Google board id is set, otherwise Game Center under the same conditions, and nothing when
 * neither applies. The score comes from GameRule over the items looked up for each member id of
 * the main team.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;

public static class LeaderBoardTaskProcessor
{
	public static void SubmitAttackPowerScore()
	{
		if (G.SocialPlatformManager.IsAuthenticated(AuthType.Google) && !string.IsNullOrEmpty(G.GameSettings.GoogleLeaderBoardId_AttakPower))
		{
			GooglePlayManager.instance.SubmitScoreById(G.GameSettings.GoogleLeaderBoardId_AttakPower, GetAttackPowerScore());
		}
		else if (G.SocialPlatformManager.IsAuthenticated(AuthType.Apple) && !string.IsNullOrEmpty(G.GameSettings.AppleLeaderBoardId_AttackPower))
		{
			GameCenterManager.ReportScore(GetAttackPowerScore(), G.GameSettings.AppleLeaderBoardId_AttackPower);
		}
	}

	private static int GetAttackPowerScore()
	{
		var events =  G.Uc.Teams[G.Uc.User.MainTeamId].Members.Select(id => G.Uc.GetItem(id)).ToArray();
		return GameRule.Data.GetTeamAttackPower(events);
	}
}
