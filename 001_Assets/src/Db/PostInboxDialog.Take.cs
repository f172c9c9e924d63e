using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

// The other half of PostInboxDialog: taking posts. A character pick ticket or a name ticket is used in its own dialog
// (which takes the post); other posts are taken at once: the characters they give are shown, the rest goes to the
// notices, failed posts are told one error each, and the list is shown again. Offline the local user takes them.
public partial class PostInboxDialog
{
	private IEnumerator ProcessTakePosts(List<int> postIds)
	{
		_isTakingPosts = true;

		var posts = postIds.Where(id => G.Uc.Posts.ContainsKey(id)).ToDictionary(id => id, id => G.Uc.Posts[id]);
		if (posts.Count == 1)
		{
			var single = posts.First();
			UiDialogHandle dlg = null;
			if (single.Value.Goods.Type == GoodsType.CharacterPickTicket)
			{
				dlg = G.UiManager.ShowModalRoot<CharacterPickTicketDialog>(new CharacterPickTicketDialog.Argument
				{
					PostId = single.Key,
					PickTicket = single.Value.Goods,
				}, UiManager.ShowModalOption.BlackCurtain);
			}
			else if (single.Value.Goods.Type == GoodsType.NameTicket)
			{
				dlg = G.UiManager.ShowModalRoot<UseNameTicketDialog>(new UseNameTicketDialog.Argument { PostId = single.Key },
					UiManager.ShowModalOption.BlackCurtain);
			}

			if (dlg != null)
			{
				yield return StartCoroutine(dlg.WaitForHide());
				ShowPost();
				_isTakingPosts = false;
				yield break;
			}
		}

		G.ClearNewlyAddedItemList();
		G.ClearNewlyCollectedCardList();

		List<Goods> rewards;
		List<PrTakePost.TakePostError> errors = null;
		if (G.Comm != null)
		{
			var call = new Communicator.Call(new PqTakePost { PostIds = postIds });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
			var pr = call.Reply.Message as PrTakePost;
			if (pr == null)
			{
				ShowPost();
				_isTakingPosts = false;
				yield break;
			}

			rewards = pr.Rewards ?? new List<Goods>();
			errors = pr.Errors;
		}
		else
		{
			// The user's change is tracked and raised as an applied change of the server is (G.ApplyUserContextChange).
			var tracker = new TrackableUserContextTracker();
			G.Uc.Tracker = tracker;
			rewards = new List<Goods>();
			foreach (var pair in posts.Where(p => !p.Value.Goods.ShouldUseGainPost()))
			{
				G.Uc.GainGoods(pair.Value.Goods);
				G.Uc.Posts.Remove(pair.Key);
				rewards.Add(pair.Value.Goods);
			}
			G.Uc.Tracker = null;
			G.EventSystem.Trigger(new UserDataChangeEvent { UserTracker = tracker.UserTracker });
			G.EventSystem.Trigger(new UserItemChangeEvent { ItemsTracker = tracker.ItemsTracker });
			G.EventSystem.Trigger(new UserPostChangeEvent { PostsTracker = tracker.PostsTracker });
		}

		var characters = rewards.Where(g => g.Type == GoodsType.Character).ToList();
		if (characters.Any())
			yield return StartCoroutine(G.ShowAcquiredItemsInfo(false, G.Comm != null ? null : characters));

		if (errors != null)
		{
			var shownErrors = new HashSet<ResultCode>();
			foreach (var error in errors)
			{
				if (!shownErrors.Add(error.Result))
					continue;

				UserPost post;
				var comment = posts.TryGetValue(error.PostId, out post) ? post.GetComment() + "\n" : string.Empty;
				yield return StartCoroutine(UiMessageBox.ShowMessageBox(comment + error.Result.ToLocaleString(), Nls.Str("오류")).WaitForHide());
			}
		}

		var others = rewards.Where(g => g.Type != GoodsType.Character).ToList();
		if (others.Any())
		{
			G.UiNoticeManager.AddNoticeRewards(others, false);
			G.UiNoticeManager.ShowNotice();
		}

		ShowPost();
		_isTakingPosts = false;

		foreach (var pair in posts.Where(p => errors == null || errors.All(e => e.PostId != p.Key)))
			yield return StartCoroutine(TutorialTutor_Main.ProcessAppReviewByTakePost(pair.Value));
	}
}
