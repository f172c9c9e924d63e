/*
 * Shows a profile for the uid passed in. The user's digest is read from G.UserDigestCache and
 * fetched first when missing. It then fills the name, comment, photo and main-item slot. The
 * group-request button is enabled only when FriendTaskProcessor.CheckSendRequest returns Ok. The
 * visit and group-request clicks do nothing until the digest has been stored. A successful group
 * request disables the button.
 */
using System.Collections;
using System.Collections.Generic;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class UserInfoDialog : UiDialog
{
    // 외부에서 입력
    public class Argument
    {
        public int Uid;
    }

    public UserInfoDialogAccessor Accessor;

    /// <summary>
    /// Stays null until ProcessSetUserInfo finishes; the click handlers test it.
    /// </summary>
    private UserDigestData _userData;
    
    public override void OnShow(object param)
    {
        var a = (Argument) param;
        StartCoroutine(ProcessSetUserInfo(a.Uid));
    }

    private IEnumerator ProcessSetUserInfo(int uid)
    {
        if (G.Comm == null)
            yield break;

        // Friends are fetched with the Friend data type and everyone else with Normal. The type
        // only matters when the cache has no entry yet.
        UserDigestCache.DataType isFriend = G.Uc.Friends.ContainsKey(uid)
            ? UserDigestCache.DataType.Friend
            : UserDigestCache.DataType.Normal;

        UserDigestData userData = G.UserDigestCache.Get(uid);
        if (userData == null)
        {
            yield return StartCoroutine(G.UserDigestCache.Ensure(new[]{uid}, isFriend, false));
            userData = G.UserDigestCache.Get(uid);
        }

        _userData = userData;
        
        SetGroupRequestButtonEnabled(FriendTaskProcessor.CheckSendRequest(_userData.Uid, FriendRequestType.JoinGroup) == ResultCode.Ok);

        Accessor.CharacterSlot.GetComponent<CharacterSlot>().Set(_userData.MainItem, 0);
        Accessor.ProfileTexture.GetComponent<WebTexture>().Url = _userData.PhotoUrl;
        Accessor.NameLabel.text = _userData.Name;
        Accessor.CommentLabel.text = _userData.Comment;
    }

    public void OnVisitButtonClick()
    {
        if (_userData == null)
            return;

        FriendTaskProcessor.VisitFriend(_userData.Uid);
    }

    public void OnGroupRequestButtonClick()
    {
        if (_userData == null)
            return;

        FriendTaskProcessor.SendRequest(_userData.Uid, _userData.Name, FriendRequestType.JoinGroup, ret =>
        {
            if (ret)
                SetGroupRequestButtonEnabled(false);
        });
    }

    void SetGroupRequestButtonEnabled(bool buttonEnabled)
    {
        Accessor.GroupRequestButton.isEnabled = buttonEnabled;
        // A disabled button also dims its icon and label to half alpha.
        Accessor.GroupRequestButton_Icon.alpha = buttonEnabled ? 1f : 0.5f;
        Accessor.GroupRequestButton_Label.alpha = buttonEnabled ? 1f : 0.5f;
    }
}
