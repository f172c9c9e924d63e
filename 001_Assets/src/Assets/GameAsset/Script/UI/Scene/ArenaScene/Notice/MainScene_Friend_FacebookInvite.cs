/*
 * Shows the Facebook invite tab of the friend page: a count of linked Facebook friends, three
 * character portraits, a row of four invite reward slots, and either a login or an invite button.
 * OnPageShow sets the buttons to match the login state and starts ProcessShowInfoPanel.
 * ProcessShowInfoPanel builds the reward slots once, then runs ProcessRefreshInfoSlots to fill
 * them from the current invite festival. ProcessAuthenticate and OnFacebookInviteButtonClick share
 * the _isLoginBusy flag, so no invite request goes out while a login is running.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using Facebook.Unity;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;
using Nls = Core.Utility.Nls;

public class MainScene_Friend_FacebookInvite : TabPage
{
    // const
    private const int ColsInRow = 4;
    /// <summary>
    /// Number of reward slots built and filled; ProcessRefreshInfoSlots reads this many entries
    /// from both _rewardSlots and the festival's InviteFriendsRewardInfos.
    /// </summary>
    private const int RewardSlotCount = 4;

    // ------ global or static or constant 변수는 camelCase 사용하지 않음
    #region Variables

    // serialize variables
    public UILabel InvitedFriendCountLabel;
    public CharacterPortrait CharacterPortrait_Left;
    public CharacterPortrait CharacterPortrait_Mid;
    public CharacterPortrait CharacterPortrait_Right;
    public GameObject Rewards;
    public GameObject RewardTemplate;
    public GameObject FacebookLoginButton;
    public GameObject FacebookInviteButton;

    // runtime variables
    private readonly List<GameObject> _rewardSlots = new List<GameObject>();
    private List<string> _authIds;
    private long _lastInviteHashKey;
    /// <summary>
    /// Set only while ProcessAuthenticate waits on the auth check; during that time it blocks a
    /// second login and any invite.
    /// </summary>
    private bool _isLoginBusy;

    #endregion

    public override void OnPageLoad()
    {
        _lastInviteHashKey = 0;
    }

    /// <summary>
    /// Updates the friend count label, and when reloadRewardSlots is true also fills each reward
    /// slot; the slots must already exist, which ProcessShowInfoPanel ensures before calling it.
    /// </summary>
    IEnumerator ProcessRefreshInfoSlots(bool reloadRewardSlots)
    {
        // A null friend map counts as zero friends.
        var friendCount = G.AuthFriendMap == null ? 0 : G.AuthFriendMap.Count;
        InvitedFriendCountLabel.text = Nls.Format("현재 페북친구 {0}명", string.Format("[+nk]{0}[-]", friendCount));

        if (!reloadRewardSlots)
            yield break;

        FestivalInviteFriends festival;

        // Without a communicator, a built-in festival with thresholds of 10, 20, 30 and 40 friends
        // is used, so the slots are still filled.
        if (G.Comm == null)
        {
            festival = new FestivalInviteFriends
            {
                InviteFriendsRewardInfos = new[]
                {
                    new FestivalInviteFriends.RewardInfo
                    {
                        CountCondition = 10,
                        Reward = Goods.Ruby(10)
                    },
                    new FestivalInviteFriends.RewardInfo
                    {
                        CountCondition = 20,
                        Reward = Goods.Ruby(10)
                    },
                    new FestivalInviteFriends.RewardInfo
                    {
                        CountCondition = 30,
                        Reward = Goods.Ruby(10)
                    },
                    new FestivalInviteFriends.RewardInfo
                    {
                        CountCondition = 40,
                        Reward = Goods.Ruby(20)
                    },
                },
                InviteFriendReward = Goods.Medal(100),
                MaxCountInviteForReward = 100
            };
        }
        else
        {
            festival = FestivalManager.Instance.InviteFriendsContext.GetFestival(G.Uc);
        }

        if (festival != null)
        {
            for (var i = 0; i < RewardSlotCount; i++)
            {
                var go = _rewardSlots[i];
                var accessor = go.GetComponent<FacebookFriendInviteRewardSlotAccessor>();
                FestivalInviteFriends.RewardInfo rewardInfo = festival.InviteFriendsRewardInfos[i];
                accessor.ConditionLabel.text = Nls.Format("{0}명 보유", rewardInfo.CountCondition);
                accessor.RewardCommentLabel.text = rewardInfo.Reward.ToLocaleString();
                // The given mark shows for slots below the user's reward index: with
                // FacebookFriendCountRewardIndex 2, slots 0 and 1 are marked and slots 2 and 3 are
                // not.
                accessor.RewardGiven.gameObject.SetActive(i < G.Uc.User.FacebookFriendCountRewardIndex);

                // Icons are numbered from 1, so slot 0 loads Invite_Reward_Icon1; each load is
                // awaited before MakePixelPerfect sizes the image, so the slots load one after
                // another.
                string imagePath = string.Format("InviteFriendImage/Invite_Reward_Icon{0}", i + 1);
                yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.RewardImage, imagePath, false));
                accessor.RewardImage.MakePixelPerfect();
            }
        }
    }

    public override void OnPageShow(object parameter)
    {
        RefreshSocialButtons();
        StartCoroutine(ProcessShowInfoPanel());

        // The tip flag is written only while it is still 0, and it is saved at once.
        if (PlayerPrefs.GetInt("IsFriendInviteTipShown", 0) == 0)
        {
            PlayerPrefs.SetInt("IsFriendInviteTipShown", 1);
            PlayerPrefs.Save();
        }
    }

    public override void OnPageShowDone()
    {
        // Stores tab index 1 as the Friend page's parameter.
        G.ActivePageNavigator.SetCurrentPageParameter(
            "Friend",
            new MainScene_Friend.Argument { TabIndex = 1 });
    }

    IEnumerator ProcessShowInfoPanel()
    {
        if (!_rewardSlots.Any())
        {
            // Slots are created only on the first show; they start at x -165 and step by 110,
            // giving -165, -55, 55 and 165.
            var x = -165;
            for (var i = 0; i < RewardSlotCount; i++)
            {
                var go = NGUITools.AddChild(Rewards, RewardTemplate);
                go.SetActive(true);
                Utility.SetLocalPositionX(go.transform, x);
                x += 110;
                _rewardSlots.Add(go);
            }
        }

        CharacterPortrait_Left.SetCharacterAsync(10021342, portrait =>
        {
            portrait.PlayAnimation("Idle", true);
        });

        CharacterPortrait_Mid.SetCharacterAsync(10021332, portrait =>
        {
            portrait.PlayAnimation("Idle", true);
        });

        CharacterPortrait_Right.SetCharacterAsync(10021322, portrait =>
        {
            portrait.PlayAnimation("Idle", true);
        });

        // Runs after the slots exist so the refresh can index them.
        yield return StartCoroutine(ProcessRefreshInfoSlots(true));
    }

    public void OnFacebookLoginButtonClick()
    {
        StartCoroutine(ProcessAuthenticate(AuthType.AUTH_FACEBOOK__LEGACY));
    }


    public void OnFacebookInviteButtonClick()
    {
        // Invites need a Facebook session; without one the click does nothing.
        if (!G.SocialPlatformManager.IsAuthenticated(AuthType.AUTH_FACEBOOK__LEGACY))
            return;

        if (_isLoginBusy)
            return;

        // Every key of G.AuthFriendMap is passed as a recipient; the list page looks these entries
        // up by Facebook id.
        var fbFriends = G.AuthFriendMap.Select(f => f.Key);
        FB.AppRequest(Nls.Str("나랑 놀자!"), null, null, fbFriends, null, string.Empty, string.Empty, null);
    }

    IEnumerator ProcessAuthenticate(AuthType authType)
    {
        // If the user is already authenticated or a login is in progress, the coroutine ends
        // without touching the buttons.
        if (G.SocialPlatformManager.IsAuthenticated(authType))
            yield break;

        if (_isLoginBusy)
            yield break;

        _isLoginBusy = true;
        yield return StartCoroutine(MultiAuthProcessor.ProcessCheckAuth(this, new[] { authType }));
        // The buttons are refreshed after the check whether or not it succeeded, and only then is
        // the busy flag cleared.
        RefreshSocialButtons();
        _isLoginBusy = false;
    }

    void RefreshSocialButtons()
    {
        // Exactly one of the two buttons is active, chosen by the same auth check.
        FacebookLoginButton.SetActive(!G.SocialPlatformManager.IsAuthenticated(AuthType.AUTH_FACEBOOK__LEGACY));
        FacebookInviteButton.SetActive(G.SocialPlatformManager.IsAuthenticated(AuthType.AUTH_FACEBOOK__LEGACY));
    }
}
