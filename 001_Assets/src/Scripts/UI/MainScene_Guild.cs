/*
 * Shows the guild page, whose tab set depends on membership. Without a guild, only tab 2 and a
 * create button are shown. In a guild, tabs 0 and 2 are shown, plus tab 1 for the leader. While
 * enabled, the page listens for GuildContextChanged and rebuilds its tabs and badges a frame
 * later. Guild creation runs as dialog, gold check, server call, then a replaced G.Guild, cached
 * member digests, the change event and a switch to tab 0.
 */
#region

using System;
using System.Collections;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System.Linq;
using UnityEngine;
using Core.Utility;
using Object = System.Object;

#endregion

public class MainScene_Guild : PageItem
{
	public TabController TabController;
	public CreateGuildDialog CreateDialog;
	public GuildBenefitDialog BenefitDialog;
	public GameObject CreateButton;
	public GameObject Description;
	public CharacterPortrait Character;
	public UILabel DescriptionLabel;
	public GameObject ContributionNotice;
	public GameObject ManagementNotice;

	public override string Title
	{
		get { return Nls.Str("길드"); }
	}

	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<GuildContextChanged>(OnGuildContextChanged);
	}

	protected void OnDisable()
	{
		// Removes every listener this object registered, pairing with the registration in
		// OnEnable.
		G.EventSystem.UnregisterListenerAll(this);
	}

	public override void OnPageLoad()
	{
	}

	public override void OnPageShow(Object parameter, bool forward)
	{
		TabController.NotifyShow();

		Character.SetCharacterAsync(10003431, p =>
		{
			p.PlayAnimation("Idle", true);
		});

		RefreshGuildPage();

		RefreshBadge();
	}

	public override void OnPageShowDone()
	{
		TabController.NotifyShowDone();
	}

	public override void OnPageHide(bool onDestroy)
	{
		TabController.NotifyHide(onDestroy);
		TutorialToolkit.Toolkit.HideIndicator();
	}

	public void OnCreateButtonClick()
	{
		StartCoroutine(ShowCreateDialog());
	}

	public void OnBenefitButtonClick()
	{
		G.UiManager.ShowModal(BenefitDialog);
	}

	/// <summary>
	/// All tab buttons are hidden first, then re-enabled for the current state. If the selected tab
	/// is now hidden, another is selected. Button positions are recomputed only after visibility is
	/// settled.
	/// </summary>
	private void RefreshGuildPage()
	{
		foreach (GameObject button in TabController.TabButtons)
			button.SetActive(false);

		if (G.Guild.GuildId == 0)
		{
			TabController.TabButtons[2].SetActive(true);
			if (TabController.CurrentTabIndex != 2)
				TabController.SelectTab(2);

			CreateButton.SetActive(true);
			Utility.SetLocalPositionY(Description.transform, -240);
			// The "{0:##,###}" format groups thousands, so 100000 shows as "100,000".
			DescriptionLabel.text = Nls.Format("[2D0000]길드 창설 비용은 [FFFFFF]{0} 골드입니다.", string.Format("{0:##,###}", GameRule.Data.CreateGuildGoldCost));
		}
		else
		{
			TabController.TabButtons[0].SetActive(true);
			TabController.TabButtons[1].SetActive(G.Guild.GuildDigestData.LeaderUid == G.Uid);
			TabController.TabButtons[2].SetActive(true);
			if (TabController.CurrentTabIndex == 1 && G.Guild.GuildDigestData.LeaderUid != G.Uid)
				TabController.SelectTab(0);

			CreateButton.SetActive(false);
			Utility.SetLocalPositionY(Description.transform, -310);
			DescriptionLabel.text = Nls.Str("[FFFFFF]길드 혜택을 확인하세요!");
		}

		TabController.RefreshTabButtonPositions();
	}

	private void RefreshBadge()
	{
		// 레드닷 표시
		BadgeUiHelper.SetCount(ContributionNotice, (int)G.Uc.GetRemainingGuildFreeContributionCount());
		BadgeUiHelper.SetCount(ManagementNotice, G.Guild.JoinRequests.Count);
	}


	/// <summary>
	/// A null return or an empty name ends the flow. With too little gold, the purchase prompt
	/// replaces the wait, and a successful purchase starts creation without this coroutine awaiting
	/// it.
	/// </summary>
	private IEnumerator ShowCreateDialog()
	{
		UiDialogHandle dlg = G.UiManager.ShowModal(CreateDialog);

		yield return StartCoroutine(dlg.WaitForHide());

		if (dlg.ReturnValue != null)
		{
			string guildName = (string)dlg.ReturnValue;
			if (string.IsNullOrEmpty(guildName))
				yield break;

			if (G.Uc.User.Gold < GameRule.Data.CreateGuildGoldCost)
			{
				PurchaseInductionDialog.AskAndShow(EidTable.ShopProduct.Gold, purchaseResult =>
				{
					if (purchaseResult)
						StartCoroutine(ProcessCreateGuild(guildName));
				});
				yield break;
			}

			yield return StartCoroutine(ProcessCreateGuild(guildName));
		}
	}

	private IEnumerator ProcessCreateGuild(string guildName)
	{
		// Without a communicator nothing is sent. Only a PrCreateGuild reply with Code 1 counts as
		// success; any other reply leaves G.Guild unchanged.
		if (G.Comm != null)
		{
			Communicator.Call call = new Communicator.Call(new PqCreateGuild { Name = guildName });
			yield return StartCoroutine(G.ChannelSend(call));

			PrCreateGuild pr = call.Reply.Message as PrCreateGuild;
			if (pr != null && call.Reply.Code == 1)
			{
				G.Guild = new GuildContext
				{
					GuildId = pr.GuildDigestData.GuildId,
					GuildDigestData = pr.GuildDigestData,
					GuildMembers = pr.GuildMembers,
					JoinRequests = new System.Collections.Generic.List<GuildJoinRequest>(),
					UserJoinRequests = new System.Collections.Generic.List<GuildUserJoinRequest>(),
				};

				var uids = pr.GuildMembers.Select(p => p.Uid);
				// Member digests are cached before the event fires, so listeners that refresh on
				// GuildContextChanged can read them.
				yield return G.ActiveSceneObject.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));


				G.EventSystem.Trigger(new GuildContextChanged());
				TabController.SelectTab(0);
			}
		}
	}

	private void OnGuildContextChanged()
	{
		StartCoroutine(ProcessRefreshTabs());
	}

	private IEnumerator ProcessRefreshTabs()
	{
		// Waits one frame before rebuilding tabs and badges from the changed context.
		yield return null;
		RefreshGuildPage();

		RefreshBadge();
	}
}
