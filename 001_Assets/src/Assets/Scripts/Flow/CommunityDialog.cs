/*
 * Community menu that badges its friend and guild buttons and closes with a result naming the
 * pressed button. Listeners are registered in OnEnable and all removed in OnDisable. OnShow binds
 * a click on the dialog's own object to Hide and sets both badge counts once; after that the
 * friend-request and guild-join events refresh them.
 */
using UnityEngine;

public class CommunityDialog : UiDialog
{
	#region Serialized members

	public GameObject FriendButtonNotice;
    public GameObject GuildButtonNotice;

	#endregion

	#region MonoBehaviour
    
	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<FriendRequestChangeEvent>(RefreshFriendNotice);
        G.EventSystem.RegisterListener<GuildJoinRequestReceived>(RefreshGuildJoinRequestsBadge);
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}
    #endregion

	#region UI event handlers

	private void RefreshFriendNotice()
	{
		BadgeUiHelper.SetCount(FriendButtonNotice, BadgeCountingHelper.GetFriendBadgeCount());
	}

	private void RefreshGuildJoinRequestsBadge()
	{
		BadgeUiHelper.SetCount(GuildButtonNotice, BadgeCountingHelper.GetGuildBadgeCount());
	}

	#endregion

	#region Dialog methods
	
	public override void OnShow(object param)
	{
        Utility.BindOnClick(gameObject, p => Hide());

        RefreshFriendNotice();
		RefreshGuildJoinRequestsBadge();
	}

	#endregion

	#region Button event handlers

	public void OnFriendButtonClick()
	{
		Hide("Friend");
	}

	public void OnGuildButtonClick()
	{
		Hide("Guild");
	}

	#endregion
}
