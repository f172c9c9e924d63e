/*
 * Shows one guild's summary, either a guild passed in or the user's own guild, with level, name,
 * reputation progress, notice, server-side reputation ranking and join buttons. OnPageShow picks
 * the guild and RefreshPage fills the labels, then starts a coroutine that asks the server for the
 * ranking. A join click checks the pending-request limit, then sends a join request: an immediate
 * membership replaces the shared G.Guild state and raises GuildContextChanged, while a pending one
 * is recorded in G.Guild.UserJoinRequests and announced with GuildUserJoinRequestReceived.
 * Listening for GuildContextChanged only while enabled keeps the page in step when the user's own
 * guild changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Communicator;
using GameCommon.Message;
using GameCommon.Data;
using GameCommon.Model;
using Core.Utility;

public class MainScene_Guild_InfoFrame : MonoBehaviour
{
	public GuildInfoFrameAccessor Accessor;

	/// <summary>
	/// Guild being shown; null means nothing is shown and RefreshPage does nothing.
	/// </summary>
	GameCommon.Message.GuildDigestData _guildDigestData;

	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<GuildContextChanged>(OnGuildContextChanged);
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	public void OnPageShow(GameCommon.Message.GuildDigestData guild = null)
	{
		// With no argument and no guild membership (GuildId 0) this becomes null, so the page
		// keeps its previous labels.
		_guildDigestData = guild ?? (G.Uc.User.GuildId != 0 ? G.Guild.GuildDigestData : null);

		// The ranking label is reset before the ranking request finishes, so a guild shown earlier
		// never leaves its rank behind.
		Accessor.ReputationRanking.text = Nls.Str("순위없음");

		RefreshPage();
	}

	public void RefreshPage()
	{
		if (_guildDigestData == null)
			return;

		Accessor.GuildLevel.text = string.Format("Lv.{0}", _guildDigestData.Level);
		Accessor.GuildName.text = _guildDigestData.Name;
		Accessor.GuildMark.spriteName = string.Format("GuildMark_{0:D2}", 1);
		Accessor.ReputationScore.text = string.Format("{0}", _guildDigestData.Reputation);

		Accessor.NoticeLabel.text = _guildDigestData.Notice;

		// The table is indexed by level minus one, so levels 1 to Length have a next-level target.
		// With a table of length 5, level 5 reads index 4 and level 6 takes the MAX branch.
		if (_guildDigestData.Level <= GameCommon.Data.GameRule.Data.GuildLevelUpRequiredReputation.Length)
		{
			int requiredReputation = GameCommon.Data.GameRule.Data.GuildLevelUpRequiredReputation[_guildDigestData.Level - 1];
			// Example: reputation 300 with 1000 required gives a bar value of 0.3 and a label
			// asking for 700 more.
			Accessor.ReputationBar.value = (float)_guildDigestData.Reputation / requiredReputation;
			Accessor.ReputationBar_Label.text = Nls.Format("다음 레벨까지 {0}명성 필요", requiredReputation - _guildDigestData.Reputation);
		}
		else
		{
			Accessor.ReputationBar.value = 1.0f;
			Accessor.ReputationBar_Label.text = Nls.Str("MAX");
		}


		// Join buttons appear only for a guild the user is not in; AutoApproval picks which of the
		// two is visible, and both carry the guild id to the same handler.
		if (_guildDigestData.GuildId != G.Uc.User.GuildId)
		{
			Accessor.JoinButton.gameObject.SetActive(!_guildDigestData.AutoApproval);
			Utility.BindOnClick(Accessor.JoinButton, OnJoinButtonClick, _guildDigestData.GuildId);

			Accessor.AutoJoinButton.gameObject.SetActive(_guildDigestData.AutoApproval);
			Utility.BindOnClick(Accessor.AutoJoinButton, OnJoinButtonClick, _guildDigestData.GuildId);
		}
		else
		{
			Accessor.JoinButton.gameObject.SetActive(false);
			Accessor.AutoJoinButton.gameObject.SetActive(false);
		}

		// Badge shows how many free contributions the user has left.
		BadgeUiHelper.SetCount(Accessor.ContributionButton_Notice, (int)G.Uc.GetRemainingGuildFreeContributionCount());

		StartCoroutine(ProcessRefreshGuildRanking());
	}

	IEnumerator ProcessRefreshGuildRanking()
	{
		if (G.Comm != null)
		{
			var call = new Call(new PqGetGuildReputationRanking() { GuildId = _guildDigestData.GuildId });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			if (call.Reply == null || call.Reply.Code != (int)ErrorCode.Success || call.Reply.Message == null)
			{
				Accessor.ReputationRanking.text = Nls.Str("순위없음");
				yield break;
			}

			var pr = (PrGetGuildReputationRanking)call.Reply.Message;
			// Ranking is zero-based and may be null: null becomes -1 + 1 = 0, which shows the
			// placeholder text, and rank 0 shows as 1.
			int ranking = (pr.Ranking ?? -1) + 1;
			Accessor.ReputationRanking.text = (ranking > 0) ? Nls.Format("{0}위", ranking) : Nls.Str("순위없음");
		}
	}

	void OnJoinButtonClick(GameObject go)
	{
		// The local count of pending requests is checked before sending, so at the limit no
		// request reaches the server.
		if (G.Guild.UserJoinRequests.Count >= GameRule.Data.GuildJoinRequestMaxCount)
		{
			UiMessageBox.ShowMessageBox(Nls.Format("길드 가입 요청은 {0}개까지 가능합니다.", GameRule.Data.GuildJoinRequestMaxCount), Nls.Str("길드 가입"));
			return;
		}

		var guildId = Utility.GetBoundParameter<int>(go);
		StartCoroutine(ProcessJoinGuild(guildId));
	}

	IEnumerator ProcessJoinGuild(int guildId)
	{
		if (G.Comm != null)
		{
			Call call = new Call(new PqJoinGuild() { GuildId = guildId });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			var pr = (PrJoinGuild)call.Reply.Message;
			// Guild digest data in the reply means the user is now a member, so the local guild
			// state is replaced and cleared of old requests.
			if (pr != null && call.Reply.Code == (int)ErrorCode.Success)
			{
				// 1. 자신의 길드에 가입하는 경우: 상세 정보를 갱신하여 문제 없도록 처리 함.
				if (pr.GuildDigestData != null)
				{
					G.Guild.GuildId = pr.GuildDigestData.GuildId;

					G.Guild.GuildDigestData = pr.GuildDigestData;
					G.Guild.GuildMembers = pr.GuildMembers;
					G.Guild.JoinRequests = new List<GuildJoinRequest>();
					G.Guild.UserJoinRequests = new List<GuildUserJoinRequest>();

					// 캐시 갱신
					var uids = pr.GuildMembers.Select(p => p.Uid);
					// Member digests are cached before the event fires, so listeners that draw
					// member rows find them. The wait runs on the active scene object, not on this
					// component.
					yield return G.ActiveSceneObject.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));

					G.EventSystem.Trigger(new GuildContextChanged());
				}
			}
			else if (call.Reply.Code == (int)ErrorCode.Success)
			{
				// A successful reply with no message is treated as a pending request; it is stored
				// with the current service time, which the request list uses to count down its
				// expiry.
				G.Guild.UserJoinRequests.Add(new GuildUserJoinRequest()
				{
					GuildId = guildId,
					RequestTime = Clock.ServiceNow
				});

				G.EventSystem.Trigger(new GuildUserJoinRequestReceived());
				yield return StartCoroutine(G.GuildDigestCache.Ensure(guildId.Yield()));
			}
		}
	}

	void OnGuildContextChanged()
	{
		// While another guild is shown, changes to the user's own guild are ignored; otherwise the
		// page switches to the current own guild, or to null after leaving.
		if (_guildDigestData != null && _guildDigestData.GuildId != G.Uc.User.GuildId)
			return;

		_guildDigestData = G.Uc.User.GuildId != 0 ? G.Guild.GuildDigestData : null;
		RefreshPage();
	}
}
