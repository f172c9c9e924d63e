/*
 * Casts the show parameter to Argument and hands its guild digest to both the info frame and the
 * member list frame.
 */
using UnityEngine;

public class GuildInfoDialog : UiDialog
{
	public class Argument
	{
		public GameCommon.Message.GuildDigestData GuildData;		
	}

	public MainScene_Guild_InfoFrame InfoFrame;
	public MainScene_Guild_MemberListFrame MemberListFrame;

	public override void OnShow(object param)
	{
		var arg = (Argument)param;
		InfoFrame.OnPageShow(arg.GuildData);
		MemberListFrame.OnPageShow(arg.GuildData);
	}
}
