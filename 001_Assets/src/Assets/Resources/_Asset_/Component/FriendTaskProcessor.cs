/*
 * Static helpers for friend actions that read and update the global G state. CheckSendRequest
 * screens a target uid. SendRequest asks for confirmation and then starts the ProcessGroupRequest
 * coroutine, which calls the server, records the outgoing request and reports the result through
 * the completed callback. ProcessDeleteGroup handles removal the same way. VisitFriend closes
 * dialogs and navigates. The last two methods scan the cached friend raid instances.
 */
using System;
using System.Collections;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

public static class FriendTaskProcessor {
	/// <summary>
	/// Checks run in order and the first match decides: own or zero uid, already a friend, request
	/// already sent, request already received.
	/// </summary>
	public static ResultCode CheckSendRequest(int uid, FriendRequestType requestType) {
		if (uid == G.Uid || uid == 0)
			return ResultCode.UserCannotAddOrDeleteMyself;

		UserFriend friend;
		if (G.Uc.Friends.TryGetValue(uid, out friend))
			return ResultCode.UserFriendAlreadyProceeded;

		var byReq = G.FriendRequest.SentRequests.Find(f => f.Uid == uid);
		if (byReq != null)
			return ResultCode.UserFriendAlreadySentReq;

		var toReq = G.FriendRequest.ReceivedRequests.Find(f => f.Uid == uid);
		if (toReq != null)
			return ResultCode.UserFriendAlreadyReceivedReq;

		return ResultCode.Success;
	}

	public static void SendRequest(int uid, string name, FriendRequestType requestType, Action<bool> completed = null) {
		const string kNormalFriend = "절친";

		var text = Nls.Str(kNormalFriend);
		UiMessageBox.ShowQuestionBox(Nls.Format("{0} 님에게\n{1} 신청을 하시겠습니까?", name, text), Nls.Format("{0} 요청", text), UiMessageBox.QuestionType.YesNo,
			(result) => {
				if(result == UiMessageBox.QuestionResult.Yes) {
					G.ApplicationComponent.StartCoroutine(ProcessGroupRequest(uid, name, requestType, completed));
				}
			}, null);
	}

	public static IEnumerator ProcessGroupRequest(int uid, string name, FriendRequestType requestType, Action<bool> completed = null) {
		if (G.Comm == null) 
			yield break;

		var call = new Communicator.Call(new PqAddFriendRequest{ FriendUid = uid, Type = requestType });
		yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// The reply message is cast before the code is checked, so the success branch also
		// requires a non-null message.
		var pr = (PrAddFriendRequest)call.Reply.Message;
		if (call.Reply.Code >= 0 && pr != null) {
			// For a non-NPC uid the request is added to SentRequests and listeners are notified.
			// For an NPC uid nothing is added to SentRequests; the digest cache's SetFriendData is
			// called instead.
			if (Npc.IsNotNpcUid(uid)) {
				G.FriendRequest.SentRequests.Add(new FriendRequestData.FriendRequest {
					Uid = uid,
					Type = requestType,
					RequestId = pr.RequestId,
					FriendRequestId = pr.FriendRequestId
				});
				G.EventSystem.Trigger(new FriendRequestChangeEvent());
				G.ActivityLogger.LogSocial("User","RequestGroup",uid.ToString());
				var dlg = UiMessageBox.ShowMessageBox(Nls.Str("절친 신청을 했습니다."), Nls.Str("절친 신청"));
				// The completed callback fires only after the user closes this message box.
				yield return G.ApplicationComponent.StartCoroutine(dlg.WaitForHide());
			} else {
				G.UserDigestCache.SetFriendData(uid);
				var dlg = UiMessageBox.ShowMessageBox(Nls.Str("절친을 추가했습니다."), Nls.Str("절친 신청"));
				yield return G.ApplicationComponent.StartCoroutine(dlg.WaitForHide());
			}
			if (completed != null)
				completed(true);
		} else if (call.Reply.Code == (int)ResultCode.UserFriendAlreadyProceeded ||
				 call.Reply.Code == (int)ResultCode.UserFriendAlreadyReceivedReq) {
			if (completed != null)
				completed(false);
		} else if (call.PurchaseInduced) {
			G.ApplicationComponent.StartCoroutine(ProcessGroupRequest(uid, name, requestType, completed));
		} else {
			if (completed != null)
				completed(false);
		}
	}

	public static IEnumerator ProcessDeleteGroup(int uid, Action<bool> completed = null) {
		if (G.Comm == null) 
			yield break;

		var call = new Communicator.Call(new PqDeleteFriend { FriendUid = uid, Type=FriendRequestType.Group });
		yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		if (call.Reply.Code >= 0) {
			G.ActivityLogger.LogSocial("User","DeleteGroup",uid.ToString());
			if (completed != null)
				completed(true);
		} else {
			if (completed != null)
				completed(false);
		}
	}

	public static void VisitFriend(int uid) {
		// Hides the topmost modal again and again until none is left, so each Hide must remove its
		// handle for the loop to end.
		while (G.UiManager.GetLastModalHandle() != null) {
			G.UiManager.GetLastModalHandle().Dialog.Hide(null);
		}
		// Without an active page navigator the dialogs are still closed, but no navigation
		// happens.
		if (G.ActivePageNavigator != null) {
			G.ActivePageNavigator.GoTo("Visit", new MainScene_Visit.Argument { Uid = uid });
		} 
	}

	public static bool IsFriendParticipatedInUserRaid(int friendUid) {
		// True when any raid found by the current user lists friendUid as a participant.
		return G.FriendRaidInstances
			.Where(f => f.Value.FinderUid == G.Uid)
			.Any(r => r.Value.GetParticipantData(friendUid) != null);
	}

	public static bool IsUserParticipatedInFriendRaid(int friendUid) {
		// The reverse check: any raid found by the friend that lists the current user as a
		// participant.
		return G.FriendRaidInstances
			.Where(f => f.Value.FinderUid == friendUid)
			.Any(r => r.Value.GetParticipantData(G.Uid) != null);
	}
}
