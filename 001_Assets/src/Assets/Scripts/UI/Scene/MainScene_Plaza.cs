/*
 * Shows the player's friends as portraits on a horizontally scrolling two-row field and lets the
 * player claim the gift posts those friends sent. Drags and presses forwarded from the backgrounds
 * and portraits feed `_momentum` and `_spring`, Update decays both, and Scroll and
 * UpdateBackgroundPosition turn them into field and tile positions. ShowFriends rebuilds every
 * portrait from G.Uc.Friends when friends or the sort order change. Each portrait's reward buttons
 * are placed once its character has loaded, and OnPostChange rebuilds them only for senders whose
 * posts changed. Gift claiming runs as coroutines that show a dialog, send PqTakePost, then
 * present rewards and errors.
 */
using Data;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;

public class MainScene_Plaza :  PageItem, IDragForwardTarget
{
	public UILabel GroupCountLabel;
	public UILabel InboxCountLabel;

	public SortDropDown SortDropDown;
	
	public GameObject Field;
	public GameObject[] Backgrounds;
	public GameObject Friends;
	public GameObject FriendTemplate;

	public GameObject RewardButtonTemplate;

	public MainScene_Plaza_InboxDialog InboxDialog;
	public MainScene_Plaza_GiftSettingDialog GiftSettingDialog;
	public MainScene_Plaza_TakeAllGiftDialog TakeAllGiftDialog;
	public MainScene_Plaza_TakeSpecialGiftDialog TakeSpecialGiftDialog;

	public UILabel FriendNoticeLabel;

	public override string Title
	{
		get { return "절친".Localize(); }
	}

	public override string BGM
	{
		get { return "Plaza"; }
	}

	/// <summary>
	/// BackgroundWidth is the width of one background tile and the magnitude of the left scroll
	/// limit; CharacterWidth is the step between columns, and each column holds two friends.
	/// </summary>
	const int BackgroundWidth = 1440;
	const int CharacterWidth = 250;

	/// <summary>
	/// True while a forwarded press is held; Update coasts momentum and settles the spring only
	/// while this is false.
	/// </summary>
	bool _pressed;
	/// <summary>
	/// Overshoot beyond the scroll limits, drawn at half strength; null when there is none.
	/// </summary>
	float? _spring;
	/// <summary>
	/// Drag velocity that keeps scrolling the field after release; null once it has faded or been
	/// cancelled.
	/// </summary>
	float? _momentum;
	/// <summary>
	/// RealTime of the last drag, read on release to decide whether momentum survives.
	/// </summary>
	float _momentumLastTime;
	/// <summary>
	/// Scroll position, kept by Scroll between -BackgroundWidth and the current maximum offset.
	/// </summary>
	float _fieldOffset;

	void IDragForwardTarget.OnDragForwarded(UIDragForwarder sender, Vector2 drag)
	{
		// Momentum moves 67% of the way toward itself plus 3.5 times the drag, so from null with
		// drag.x 10 it becomes 23.45. The field follows the finger directly through Scroll, with
		// the sign flipped.
		_momentum = Mathf.Lerp(_momentum ?? 0, (_momentum ?? 0) + (drag.x * 3.5f), 0.67f);
		Scroll(-drag.x);
		_momentumLastTime = RealTime.time;
	}

	void IDragForwardTarget.OnPressForwarded(UIDragForwarder sender, bool pressed)
	{
		// A new press stops coasting and drops leftover overshoot, so the next Scroll starts from
		// `_fieldOffset` alone.
		if (pressed)
		{
			_momentum = null;
			_spring = null;
		}
		else if (RealTime.time - _momentumLastTime > 0.2f)
		{
			_momentum = null;
		}
		
		_pressed = pressed;
	}

	protected void OnEnable()
	{
		// Listeners exist only while enabled; OnDisable removes every listener registered for this
		// object.
		G.EventSystem.RegisterListener<UserFriendChangeEvent>(OnUserFriendChange);
        G.EventSystem.RegisterListener<UserPostChangeEvent>(OnPostChange);
	}

	protected void OnDisable()
	{
        G.EventSystem.UnregisterListenerAll(this);
	}

	public override void OnPageLoad()
	{
		// Both background tiles forward drags here; portraits are wired the same way in
		// ShowFriends.
		Backgrounds[0].GetComponent<UIDragForwarder>().Target = this;
		Backgrounds[1].GetComponent<UIDragForwarder>().Target = this;

		SortDropDown.ValueChanged = OnSortDropDownValueChanged;
	}

	public override void OnPageShow(object parameter, bool forward)
	{
		// OnUserFriendChange rebuilds portraits before OnPostChange(null) refreshes reward
		// buttons. Buttons for portraits still loading are skipped there and created by their load
		// callback. Each show starts a new ShowComment coroutine.
		ShowFriendNotice();
		OnUserFriendChange();
        OnPostChange(null);
		StartCoroutine(ShowComment());

		// Every show resets the scroll to the left limit.
		_fieldOffset = -BackgroundWidth;
		UpdateBackgroundPosition();
	}

	public override void OnPageHide(bool onDestroy)
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Indexed by row (i % 2): the first row sits 400 down at scale 0.7, the second 650 down at
	/// scale 0.8.
	/// </summary>
	static readonly int[] kCharacterY = { 400, 650 };
	static readonly float[] kPortraitScale = { 0.7f, 0.8f };

	/// <summary>
	/// Per-friend view state. PortraitHeadPosY stays null until the character loads, and RewardRoot
	/// is the first reward button, which parents the rest of the stack.
	/// </summary>
	class GroupMember
	{
		public int Uid;
		public FriendTempleteAccessor Accessor;
		public CharacterPortrait Portrait;
		public float? PortraitHeadPosY;
		public GameObject Comment;
		public string CommentText;
		public GameObject RewardRoot = null;
	}

	List<GroupMember> _groupMembers = new List<GroupMember>();
	/// <summary>
	/// Post id to sender uid as of the last refresh, so posts that have since been removed can
	/// still be traced to their sender.
	/// </summary>
	Dictionary<int, int> _postIdToSenderUidMap = new Dictionary<int, int>();

	protected void Update()
	{
		// When released, momentum loses 20% per frame before being applied, so 10 scrolls by -8
		// this frame; it is dropped below 0.01.
		if (!_pressed)
		{
			if (_momentum != null)
			{
				float momentum = _momentum.Value;
				momentum = Mathf.Lerp(momentum, 0.0f, 0.2f);

				Scroll(-momentum);

				if (Mathf.Abs(momentum) < 0.01f)
				{
					_momentum = null;
				}
				else
				{
					_momentum = momentum;
				}
			}

			if (_spring != null)
			{
				float spring = _spring.Value;
				// The spring decays 20% per frame without touching `_fieldOffset`, so only the
				// drawn overshoot shrinks back to the limit.
				spring = Mathf.Lerp(spring, 0.0f , 0.2f);

				if (Mathf.Abs(spring) < 0.01f)
				{
					_spring = null;
				}
				else
				{
					_spring = spring;
				}

				UpdateBackgroundPosition();
			}
		}
		else
		{
			// While held, momentum fades by three times the frame time per frame, so holding still
			// after a drag loses speed.
			if (_momentum != null)
			{
				_momentum = Mathf.Lerp(_momentum ?? 0, 0, RealTime.deltaTime * 3);
			}
		}


	}

	public void Scroll(float delta)
	{		
		int groupMemberCount = _groupMembers.Count;
		// Columns beyond one tile width set the right limit: 15 members make 7 columns, 1750 -
		// 1440 = 310; 11 or fewer give 0.
		int maxOffset = Mathf.Max((groupMemberCount / 2 * CharacterWidth) - BackgroundWidth, 0);

		// Earlier overshoot is folded back in, so dragging past a limit accumulates spring. At
		// offset -1440 with delta -30, pos is -1470, spring becomes -30 and the offset stays
		// pinned at -1440.
		float pos = (_spring ?? 0) + _fieldOffset + delta;

		if (pos < -BackgroundWidth)
		{
			_spring = pos + BackgroundWidth;
			_fieldOffset = -BackgroundWidth;
		}
		else if (pos > maxOffset)
		{
			_spring = pos - maxOffset;
			_fieldOffset = maxOffset;
		}
		else
		{
			_spring = null;
			_fieldOffset = pos;
		}

		UpdateBackgroundPosition();
	}

	void UpdateBackgroundPosition()
	{
		// The field moves opposite to the offset, shifted by half a tile, with half the spring; at
		// offset -1440 and no spring it sits at 1440 - 720 = 720.
		float springOffset = (_spring ?? 0) * 0.5f;

		float pos = -_fieldOffset - BackgroundWidth/2 - springOffset;
		Utility.SetLocalPositionX(Field.transform, pos);

		// The tile slot is floor((offset + spring) / 1440); the tile of matching parity fills that
		// slot and the other fills the next. At offset -1440, slot -1 puts Backgrounds[1] at -1440
		// and Backgrounds[0] at 0.
		int index1 = Mathf.FloorToInt((_fieldOffset + springOffset) / BackgroundWidth);
		int index = Mathf.Abs(index1) % 2;

		float pos1 = index1 * BackgroundWidth;
		Utility.SetLocalPositionX(Backgrounds[index].transform, pos1);
		Utility.SetLocalPositionX(Backgrounds[1 - index].transform, pos1 + BackgroundWidth);
	}

	private void ShowFriends()
	{
		// Snapshot of senders, so the next post change event can be resolved against it.
		_postIdToSenderUidMap.Clear();
		foreach (var kv in G.Uc.Posts)
		{
			_postIdToSenderUidMap[kv.Key] = kv.Value.SenderUid;
		}

		Utility.DestroyChildAll(Friends);
		_groupMembers.Clear();

		var fList = G.Uc.Friends.ToList();
		fList.Sort(delegate(KeyValuePair<int, UserFriend> x, KeyValuePair<int, UserFriend> y)
		{
			// Comparison chosen from the dropdown value, applied to cached digests of both
			// friends.
			return UserSort.GetSimpleComparison((UserSort.Criteria)SortDropDown.Value)(G.UserDigestCache.Get(x.Key),  G.UserDigestCache.Get(y.Key));
		});

		int i = 0;
		foreach (var kv in fList)
		{
			var digest = G.UserDigestCache.Get(kv.Key);
			// Friends without a cached digest are skipped and take no slot, since i only advances
			// for shown ones.
			if (digest == null)
				continue;

			var characterGo = NGUITools.AddChild(Friends, FriendTemplate);
            FriendTempleteAccessor accessor = characterGo.GetComponent<FriendTempleteAccessor>();
			characterGo.SetActive(true);
			// Pairs share column i/2; odd i goes to the lower row, shifted half a column. For
			// example, i = 3 lands at (-815, -650).
			characterGo.transform.localPosition = new Vector3(-1190 + CharacterWidth * (i / 2) + 125.0f * (i % 2), -kCharacterY[i % 2], 0.0f);

			// DragForwarder
			characterGo.GetComponent<UIDragForwarder>().Target = this;

			// User Name
			accessor.Name.text = digest.Name;

			// Time
			accessor.TimeLabel.text = DateTimeFormat.GetAgoString(digest.LastOnlineTime, Core.Utility.Clock.ServiceNow);

			// Portrait
			CharacterPortrait portrait = accessor.Portrait.GetComponent<CharacterPortrait>();
			// The click parameter is the friend uid, read back in OnPotraitButtonClick.
			Utility.BindOnClick(characterGo, OnPotraitButtonClick, kv.Key);

			// Comment
            String commentText = digest.Comment;
            // An empty comment falls back to the initial comment from game rules.
            commentText = String.IsNullOrEmpty(commentText) ? GameCommon.Data.GameRule.Data.CommentInitial : commentText;
            
            GroupMember member = new GroupMember()
            {
                Uid = digest.Uid,
                Accessor = accessor,
                Portrait = portrait,
                Comment = accessor.Comment,
                CommentText = commentText,
            };

            _groupMembers.Add(member);

			portrait.Scale = kPortraitScale[i % 2];
			// Runs once the character loads; only then is the head height known, so labels and
			// reward buttons are placed from it. The head is capped at 230 above the portrait's
			// own y.
			portrait.SetCharacterAsync(digest.MainItemCharacterId, delegate(CharacterPortrait x)
			{
				int shadowSize = (int)x.Spine.GetBounds().size.x;
                accessor.PortraitShadow.width = (int)(shadowSize * 0.8);
                x.PlayAnimation("Idle", true);
                Bounds b = x.Spine.GetBounds();
                float headPosY = Mathf.Min(b.max.y, 230) + x.transform.localPosition.y;
				member.PortraitHeadPosY = headPosY;
				// Reward buttons are created here because UpdateGroupMemberPost returns early
				// while PortraitHeadPosY is null.
				UpdateGroupMemberPost(member);

				GameObject commentGo = accessor.Comment.gameObject;
				// The comment bubble sits 60 above the head, the time 33 and the name 10; the
				// bubble stays hidden until ShowComment picks it.
				commentGo.transform.localPosition = new Vector3(0, headPosY + 60, 0);
				UiUtility.SetClampedLabel(accessor.Comment_Label, commentText);
				commentGo.SetActive(false);
				accessor.Name.transform.localPosition = new Vector3(0, headPosY + 10, 0);

				GameObject go = accessor.TimeLabel.gameObject;
				go.transform.localPosition = new Vector3(0, headPosY + 33, 0);
				go.SetActive(true);
			});

			++i;
		}
	}

    void UpdateGroupMemberPost(GroupMember member)
    {
        // Does nothing until the sender's digest is cached and the portrait has loaded.
        UserDigestData digest = G.UserDigestCache.Get(member.Uid);
        if (digest == null) return;
        if (member.PortraitHeadPosY == null) return;

        //remove old button
        if (member.RewardRoot != null)
        {
            // Detaching first takes the button out of the hierarchy at once, since Unity destroys
            // objects only at the end of the frame.
            member.RewardRoot.transform.parent = null;
            GameObject.DestroyObject(member.RewardRoot);
            member.RewardRoot = null;
        }

        //find number of gift
        int numPost = G.Uc.Posts.Count(r => r.Value.SenderUid == digest.Uid);
        if (numPost > 0)
        {
            GameObject lastGo = null;
            // The first button is a child of the portrait, and each later one is a child of the
            // previous, offset (10, -10). With 3 posts they land at (-95, head+5), (-85, head-5)
            // and (-75, head-15), so the last always ends at (-75, head-15).
            for (int j = 0; j < numPost; j++)
            {
                if (j == 0)
                {
                    lastGo = NGUITools.AddChild(member.Accessor.gameObject, RewardButtonTemplate);
                    lastGo.transform.localPosition = new Vector3(-(numPost - 1) * 10 - 75, (numPost - 1) * 10 + member.PortraitHeadPosY.Value - 15, 0);
                    member.RewardRoot = lastGo;
                }
                else
                {
                    lastGo = NGUITools.AddChild(lastGo, RewardButtonTemplate);
                    lastGo.transform.localPosition = new Vector3(10, -10, 0);
                    UIWidget[] widgets = lastGo.GetComponentsInChildren<UIWidget>(true);
                    foreach( UIWidget w in widgets )
                    {
                        // Raising depth by 2*j makes each nested button draw over the one before
                        // it.
                        w.depth = w.depth + ( 2 * j );
                    }
                }
                lastGo.SetActive(true);

                // Every button in the stack opens the inbox for this sender.
                Utility.BindOnClick(lastGo, OnPostTakeButtonClick, digest.Uid);
            }
        }
    }

	IEnumerator ShowComment()
	{
		var random = new System.Random();

		// Every second, shows one random member's bubble for 2 s; with no commented members it
		// waits 10 s more.
		while (true)
		{
			yield return new WaitForSeconds(1.0f);

            List<GroupMember> groupCommentMemberList = _groupMembers.Where(i => !String.IsNullOrEmpty(i.CommentText)).ToList();
            if (groupCommentMemberList.Count == 0)
            {
                yield return new WaitForSeconds(10.0f);
                continue;
            }

			int id = random.Next(0, groupCommentMemberList.Count);
            groupCommentMemberList[id].Comment.SetActive(true);

			yield return new WaitForSeconds(2.0f);
			// The list was captured before the wait, so id is still in range; the null check
			// covers bubbles destroyed meanwhile by ShowFriends.
			if( id < groupCommentMemberList.Count && groupCommentMemberList[id].Comment != null )
                groupCommentMemberList[id].Comment.SetActive(false);
		}
	}

	void OnSortDropDownValueChanged(int criteria)
	{
		ShowFriends();
	}

	void OnUserFriendChange()
	{
		int groupMemberCount = G.Uc.Friends.Count;

        // Shows current friends against the user's group size.
        GroupCountLabel.text = string.Format("{0} / {1}", groupMemberCount, G.Uc.User.GetGroupSize());

		ShowFriends();
	}

    void OnPostChange(UserPostChangeEvent param)
    {
        // Counts only posts whose sender is still a friend.
        int inboxCount = G.Uc.Posts.Any() ? G.Uc.Posts.Values.Count(r => G.Uc.GetFriend(r.SenderUid) != null) : 0;

        InboxCountLabel.text = "모두 받기".Localize() + " (" + inboxCount + ")";

		// A null event (from OnPageShow) refreshes every member; otherwise only senders of changed
		// posts are refreshed.
		if (param == null)
		{
			for (int i = 0; i < _groupMembers.Count; i++)
			{
                GroupMember member = _groupMembers[i];
                UpdateGroupMemberPost(member);
			}
		}
		else
		{
			// gathering sender Uids of changed posts

            HashSet<int> updatedSenderUidSet = new HashSet<int>(param.PostsTracker.ChangeMap.Keys.Select(delegate(int postId)
            {
                // Each changed post is resolved through the old map first, covering removed posts,
                // then through current posts, covering new ones; unknown posts yield 0 and are
                // dropped.
                int oldSenderUid;
                if( _postIdToSenderUidMap.TryGetValue( postId, out oldSenderUid ) ) return oldSenderUid;

                UserPost post;
                if( G.Uc.Posts.TryGetValue( postId, out post ) ) return post.SenderUid;

                return 0;
            }).Where(senderUid => senderUid != 0).Distinct());

			foreach (GroupMember member in _groupMembers)
			{
                if( !updatedSenderUidSet.Contains( member.Uid ) ) 
                    continue;

                UpdateGroupMemberPost(member);
			}
		}

		// Rebuilt after handling, so the next event is compared against this state.
		_postIdToSenderUidMap.Clear();
		foreach (var kv in G.Uc.Posts)
		{
			_postIdToSenderUidMap[kv.Key] = kv.Value.SenderUid;
		}
    }

	public void OnPotraitButtonClick(GameObject sender)
	{
		int uid = (int)UIEventListener.Get(sender).parameter;

		UiDialogHandle handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		if (handle != null)
			((CharacterDetailDialog)handle.Dialog).SetFriend(uid);
	}

	public void OnTakeAllPostButtonClick()
	{
        // Only gifts sent for ByGood or BySpecialFriend reasons, from senders with a cached
        // digest, count; otherwise a message box is shown instead.
        if (!G.Uc.Posts.Any(r => G.UserDigestCache.Get(r.Value.SenderUid) != null && (r.Value.SendReason == PostSendReason.ByGood || r.Value.SendReason == PostSendReason.BySpecialFriend)))
		{
            UiMessageBox.ShowMessageBox("선물이 없습니다.".Localize(),"선물".Localize());
			return;
		}

		StartCoroutine(ProcessTakeAllPost());
	}

	public IEnumerator ProcessTakeAllPost()
	{
		G.ClearNewlyAddedItemList();
        G.ClearNewlyCollectedCardList();

        // Normal gifts are claimed first in one batch behind one dialog; special gifts follow one
        // at a time, each with its own dialog.
        if (G.Uc.Posts.Any(p => G.UserDigestCache.Get(p.Value.SenderUid) != null && p.Value.SendReason == PostSendReason.ByGood))
        {
            yield return StartCoroutine(TakeAllNormalGift());
        }

		if (G.Uc.Posts.Any(p => G.UserDigestCache.Get(p.Value.SenderUid) != null && p.Value.SendReason == PostSendReason.BySpecialFriend))
	    {
			yield return StartCoroutine(TakeAllSpecialGift());
	    }
	}

	IEnumerator TakeAllNormalGift()
	{
        var giftPosts = G.Uc.Posts.Where(p => G.UserDigestCache.Get(p.Value.SenderUid) != null && p.Value.SendReason == PostSendReason.ByGood).ToList();


        UiDialogHandle confirmDlg = G.UiManager.ShowModal<MainScene_Plaza_TakeAllGiftDialog>(TakeAllGiftDialog, new MainScene_Plaza_TakeAllGiftDialog.Argument()
        {
            Gifts = giftPosts.Select(p=>p.Value.Goods),
        }, UiManager.ShowModalOption.BlackCurtain);
        // The gifts are taken after the dialog hides; its return value is not read.
        yield return StartCoroutine(confirmDlg.WaitForHide());

        yield return StartCoroutine(TakeGifts(giftPosts.Where(p=> G.UserDigestCache.Get(p.Value.SenderUid) != null).Select(p => p.Key).ToList()));
	}

	IEnumerator TakeAllSpecialGift()
	{
        var specialPosts = G.Uc.Posts.Where(p => G.UserDigestCache.Get(p.Value.SenderUid) != null && p.Value.SendReason == PostSendReason.BySpecialFriend).ToList();

		foreach (var post in specialPosts)
		{
			yield return StartCoroutine(TakeSpecialGift(post.Key));
		}
	}

	public IEnumerator TakeSpecialGift(int postId)
	{
        UserPost post;
        // The post may already be gone; this logs and stops.
        if (!G.Uc.Posts.TryGetValue(postId, out post))
        {
            Debug.LogError("Invalid post ID: " + postId);
            yield break;
        }

        var userData = G.UserDigestCache.Get(post.SenderUid);
        if (userData == null)
	        yield break;

		UiDialogHandle dlg = G.UiManager.ShowModal<MainScene_Plaza_TakeSpecialGiftDialog>(TakeSpecialGiftDialog, new MainScene_Plaza_TakeSpecialGiftDialog.Argument()
		{
			Friend = userData,
			ThankMessage = post.Comment,
			Gift = post.Goods,
		}, UiManager.ShowModalOption.BlackCurtain);
		yield return StartCoroutine(dlg.WaitForHide());

		yield return StartCoroutine(TakeGift(postId));
	}

    public IEnumerator TakeGift(int postId)
    {
        var postIdList = new List<int>
        {
            postId
        };

        yield return StartCoroutine(TakeGifts(postIdList));
    }

    public IEnumerator TakeGifts(List<int> postIds)
    {
        // One request claims every id; nothing else happens unless the reply is a PrTakePost.
        var call = new Communicator.Call(new PqTakePost()
        {
            PostIds = postIds,
        });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        var pr = call.Reply.Message as PrTakePost;
        if (pr == null)
            yield break;

        if (pr.Rewards != null)
        {
            foreach (var reward in pr.Rewards)
            {
                // Item rewards are shown one by one, with the newly added lists cleared before
                // each; non-item rewards go to notices at the end.
                if (reward.Type != GoodsType.Item) continue;

                G.ClearNewlyAddedItemList();
                G.ClearNewlyCollectedCardList();

                yield return StartCoroutine(G.ShowAcquiredItemsInfo(true, new List<Goods> { reward }));
            }
        }

        if (pr.Errors != null)
        {
			// Each distinct error code is shown once, with its post's comment, and only if that
			// post is still in G.Uc.Posts.
			var errors = new HashSet<ResultCode>();
			foreach (var e in pr.Errors)
			{
				if (errors.Contains(e.Result))
					continue;

				errors.Add(e.Result);

				UserPost post;
				if(!G.Uc.Posts.TryGetValue(e.PostId, out post))
					continue;

				yield return StartCoroutine(UiMessageBox.ShowMessageBox(
					string.Format("{0}\n{1}", post.Comment, e.Result.Localize()), "오류".Localize()).WaitForHide());
			}
        }

        if (pr.Rewards != null)
        {
            G.UiNoticeManager.AddNoticeRewards(pr.Rewards.Where(g => g.Type != GoodsType.Item).ToList(), false);
            G.UiNoticeManager.ShowNotice();
        }
    }

	public void OnPostTakeButtonClick(GameObject sender)
	{
		int uid = (int)UIEventListener.Get(sender).parameter;
		// Opens the inbox for that friend, passing this page so the dialog can call back into it.
		G.UiManager.ShowModal<MainScene_Plaza_InboxDialog>(InboxDialog, new MainScene_Plaza_InboxDialog.Argument{ PlazaScene = this, FriendUid = uid }, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnGiftSettingButtonClick()
	{
		StartCoroutine(ProcessGiftSetting());
	}

	IEnumerator ProcessGiftSetting()
	{
		UiDialogHandle dlg = G.UiManager.ShowModal<MainScene_Plaza_GiftSettingDialog>(GiftSettingDialog, null, UiManager.ShowModalOption.BlackCurtain);
		yield return StartCoroutine(dlg.WaitForHide());

        // A null return means nothing was chosen; the request is sent only when the choice differs
        // from the stored setting.
        if (dlg.ReturnValue != null)
        {
            int data = (int)dlg.ReturnValue;
            if (data != G.Uc.User.DesiredFriendRewardSetting)
            {
                var call = new Communicator.Call(new PqSetDesiredFriendReward()
                {
                    Data = data,
                });

                yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
            }
        }
	}

	void ShowFriendNotice()
	{
		// friend
		var count = BadgeCountingHelper.GetGuildBadgeCount();
		// The badge count shows on the label's parent, which is hidden at zero.
		if (count 	> 0)
		{
			FriendNoticeLabel.transform.parent.gameObject.SetActive(true);
			FriendNoticeLabel.text = count.ToString();
		}
		else
		{
			FriendNoticeLabel.transform.parent.gameObject.SetActive(false);
		}
	}

	public void OnLobbyButtonClick()
	{
		GoBack();
	}

	public void OnFriendButtonClick()
	{
		UiDialogHandle handle = G.UiManager.ShowModalRoot<CommunityDialog>(null, UiManager.ShowModalOption.BlackCurtain);

        // Closing the community dialog with a non-empty scene name replaces this page with that
        // scene.
        handle.Hidden = delegate(UiDialog dialog, object returnValue)
        {
            var scene = (String)returnValue;
            if (!String.IsNullOrEmpty(scene))
            {
                ReplaceTo(scene);
            }
        };
	}
}
