/*
 * Shows a result-scene popup that either lets the player pick one of three gifts for a friend or
 * asks whether to send that friend a group request. OnShow reads the friend's cached profile and
 * fills the profile card and character standee. It then builds three reward slots from the
 * argument's reward indices, or switches to the group-request panel instead. Slots and their
 * reward indices sit in parallel lists that SetSpecialGiftMode walks to swap each slot between
 * normal and special goods. Picking a slot closes the dialog with a RewardInfo, while confirming
 * the request waits for the request coroutine before closing.
 */
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// ResultScene:FriendReward: 팝업
/// 절친 선물
/// </summary>
public class ResultScene_FriendRewardDialog : UiDialog
{
    #region Sub Types

    /// <summary>
    /// Argument
    /// </summary>
    public class Argument
    {
        #region Properties
        public int FriendUid;
        /// <summary>
        /// When true, the standee uses the friend's secondary item character instead of the main
        /// one.
        /// </summary>
        public bool FriendSecondaryItem;
        /// <summary>
        /// Indices into the friend reward table, reused in a cycle to fill three slots, so the list
        /// must be non-empty when the reward selector is shown.
        /// </summary>
        public List<int> RewardIndices;
        /// <summary>
        /// True shows the group-request panel and skips building any reward slots.
        /// </summary>
        public bool ShowGroupRequest;
        #endregion
    }

    /// <summary>
    /// RewardInfo
    /// </summary>
    public class RewardInfo
    {
        #region Properties
        /// <summary>
        /// Holds the clicked slot's position (0 to 2), bound at creation, not the reward table
        /// index.
        /// </summary>
        public int SelectedRewardIndex;
        /// <summary>
        /// Holds the special-gift mode as it was at the moment of the click.
        /// </summary>
        public bool IsSpecial;
        public string Comment;
        #endregion
    }

    #endregion

    #region Variables

    /// <summary>
    /// Accessor
    /// </summary>
    private ResultSceneFriendRewardDialogAccessor _accessor;

    /// <summary>
    /// 특별 선물 여부
    /// </summary>
    private bool _isSpecial;

    /// <summary>
    /// 선물 보상 리스트
    /// </summary>
    private List<int> _rewardIndices;

    /// <summary>
    /// RewardSlots
    /// </summary>
    private List<FriendRewardSlot> _rewardSlots;

    #endregion

    #region Mono

    protected void Awake()
    {
        // OnShow and every handler read the accessor, so it must be set here before the dialog is
        // shown.
        _accessor = GetComponent<ResultSceneFriendRewardDialogAccessor>();
    }

    #endregion

    #region Base

    /// <summary>
    /// OnShow
    /// </summary>
    /// <param name="param"></param>
    public override void OnShow(object param)
    {
        var arg = (Argument)param;

        // 프로필
        UserDigestData cacheData = G.UserDigestCache.Get(arg.FriendUid);
        // An empty or null friend comment falls back to the game rule's initial comment.
        var comment = string.IsNullOrEmpty(cacheData.Comment) ? GameCommon.Data.GameRule.Data.CommentInitial : cacheData.Comment;
        _accessor.ProfileCard_NameLabel.text = cacheData.Name;
        _accessor.ProfileCard_CommentLabel.text = comment;
        var portrait = _accessor.ProfileCard_PortraitTexture.GetComponent<WebTexture>();
        portrait.Url = cacheData.PhotoUrl;

        // 캐릭터 스탠디
        int characterId = arg.FriendSecondaryItem ?
            cacheData.SecondaryItemCharacterId :
            cacheData.MainItemCharacterId;
        // The character row supplies the comment text chosen below.
        GameCommon.Data.Character character = GameCommon.Data.Character.Table[characterId];
        _accessor.FriendCharacter_CharacterStandeeTemplate.gameObject.SetActive(true);
        _accessor.FriendCharacter_CharacterStandeeTemplate.SetCharacterSimple(characterId, 40);
        _accessor.FriendCharacter_CommentLabel.text = arg.ShowGroupRequest ?
            character.AdventurerComment :
            character.FriendComment;

        if (!arg.ShowGroupRequest)
        {
            // Both lists are rebuilt on each show, and position i in each list belongs to the same
            // slot.
            _rewardIndices = new List<int>();
            _rewardSlots = new List<FriendRewardSlot>();

            // 보상 선택
            var offset = 150f;
            for (int i = 0; i < 3; i++)
            {
                // Modulo cycles through the given indices; with two indices [5, 8] the slots get
                // 5, 8 and 5.
                var rewardIndex = arg.RewardIndices[(i) % arg.RewardIndices.Count];
                _rewardIndices.Add(rewardIndex);

                var go = NGUITools.AddChild(_accessor.RewardSelector_Rewards, _accessor.RewardSelector_RewardTemplate.gameObject);
                go.SetActive(true);
                // x = 150 * i - 150, so the slots sit at -150, 0 and 150, centred on the parent.
                go.transform.SetLocalPositionX(offset * i - 2 * offset * 0.5f);

                var slot = go.GetComponent<FriendRewardSlot>();
                _rewardSlots.Add(slot);

                // Binds the slot position, which OnRewardButtonClick returns as
                // SelectedRewardIndex.
                go.BindOnClick(OnRewardButtonClick, i);

                // 선택 창이 뜰 땐 모든 보상이 돌면서 다이나믹하게 배치되도록
                go.transform.TweenFrom("localRotation",
                    Quaternion.Euler(0, 90, 0),
                    0.3f, ease: Holoville.HOTween.EaseType.Linear);
            }

            // Must run after the loop, since it reads indices and slots 0 to 2; it also starts the
            // dialog in normal mode and sets the button label.
            SetSpecialGiftMode(false);

            // 특별 선물
            if (G.Uc.User.SpecialFriendRewardSendCount < GameCommon.Data.GameRule.Data.SpecialFriendRewardSendMaxCount)
            {
                // Reached only while special sends remain today; the button then toggles special
                // mode.
                _accessor.RewardSelector_CommentInput_Label.text = Nls.Format("감사말을 입력하세요. ({0}자 이내)", GameCommon.Data.GameRule.Data.ChatMessageMaxLength);

                _accessor.RewardSelector_SpecialGiftButton_Sprite.gameObject.SetActive(true);
                _accessor.RewardSelector_SpecialGiftButton.BindOnClick(OnSpecialGiftButtonClick);
            }
            else
            {
                // With no sends left, the sprite is hidden and the label set by SetSpecialGiftMode
                // is overwritten, and the button only explains the limit.
                _accessor.RewardSelector_SpecialGiftButton_Sprite.gameObject.SetActive(false);
                _accessor.RewardSelector_SpecialGiftButton_Label.text = Nls.Str("특별 선물\n소진됨");
                _accessor.RewardSelector_SpecialGiftButton.BindOnClick(delegate (GameObject sender)
                {
                    UiMessageBox.ShowMessageBox(
                        Nls.Str("오늘의 특별 선물 횟수를 전부 소진하였습니다.") + "\n" +
                        Nls.Format("특별 선물은 하루에 {0}회까지 가능합니다.", GameCommon.Data.GameRule.Data.SpecialFriendRewardSendMaxCount) + "\n" +
                        Nls.Str("소진된 특별 선물은 자정에 다시 채워집니다."),
                        Nls.Str("특별 선물"),
                        null);
                });
                _accessor.RewardSelector_CommentInput.gameObject.SetActive(false);
            }
        }
        else
        {
            // In group-request mode the reward lists stay unset, so SetSpecialGiftMode must not be
            // called here.
            _accessor.CaptionLabel.text = Nls.Str("절친 신청");
            _accessor.RewardSelector.gameObject.SetActive(false);
            _accessor.GroupRequest.gameObject.SetActive(true);

            _accessor.GroupRequest_Message.text = Nls.Format("{0} 님에게\n절친 신청을 하시겠습니까?", cacheData.Name);
            // The friend's uid is bound to the button and read back in the click handler.
            _accessor.GroupRequest_ButtonOk.BindOnClick(OnGroupRequestButtonOkClick, cacheData.Uid);
            _accessor.GroupRequest_ButtonCancel.BindOnClick(delegate (GameObject s)
            {
                this.Hide();
            });
        }
    }

    /// <summary>
    /// 백버튼 누르기
    /// </summary>
    public override void OnBackButtonClick()
    {
        // no op
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// 보상 버튼 클릭
    /// </summary>
    /// <param name="sender"></param>
    private void OnRewardButtonClick(GameObject sender)
    {
        // The input is read even in normal mode, where it is hidden; an empty value becomes a
        // default thank-you.
        string comment = _accessor.RewardSelector_CommentInput.value;
        if (string.IsNullOrEmpty(comment))
        {
            comment = Nls.Str("감사합니다!");
        }

        // Passing the RewardInfo to Hide hands the choice back to whoever opened the dialog.
        Hide(new RewardInfo()
        {
            SelectedRewardIndex = sender.GetBoundParameter<int>(),
            IsSpecial = _isSpecial,
            Comment = comment,
        });
    }

    /// <summary>
    /// 절친 신청 버튼 클릭
    /// </summary>
    /// <param name="sender"></param>
    private void OnGroupRequestButtonOkClick(GameObject sender)
    {
        var uid = sender.GetBoundParameter<int>();
        StartCoroutine(ProcessGroupRequest(uid));
    }

    /// <summary>
    /// 절친 신청
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    private IEnumerator ProcessGroupRequest(int uid)
    {
        // Waits for the request to finish before closing the dialog.
        yield return G.ApplicationComponent.StartCoroutine(FriendTaskProcessor.ProcessGroupRequest(uid, G.UserDigestCache.Get(uid).Name, FriendRequestType.General));

        Hide();
    }

    /// <summary>
    /// 특별 선물 보내기
    /// </summary>
    /// <param name="sender"></param>
    private void OnSpecialGiftButtonClick(GameObject sender)
    {
        // Each click flips between normal and special mode.
        SetSpecialGiftMode(!_isSpecial);
    }

    #endregion

    /// <summary>
    /// 특별 선물 모드 설정
    /// </summary>
    /// <param name="isSpecial"></param>
    private void SetSpecialGiftMode(bool isSpecial)
    {
        _isSpecial = isSpecial;

        // The comment input is visible only in special mode and is focused when that mode is
        // entered.
        _accessor.RewardSelector_CommentInput.gameObject.SetActive(_isSpecial);
        if (_isSpecial)
        {
            _accessor.RewardSelector_CommentInput.isSelected = true;
        }

        _accessor.RewardSelector_SpecialGiftButton_Label.text = GetSpecialGiftLabel();

        // 보상 설정
        for (int i = 0; i < 3; i++)
        {
            // Each table entry holds normal goods at position 0 and special goods at position 1.
            var goods = GameCommon.Data.GameRule.Data.FriendRewardTable[_rewardIndices[i]];
            _rewardSlots[i].Special = _isSpecial;
            _rewardSlots[i].Reward = goods[_isSpecial ? 1 : 0];
        }
    }

    /// <summary>
    /// 특별 선물 라벨 갱신
    /// </summary>
    private string GetSpecialGiftLabel()
    {
        var total = GameCommon.Data.GameRule.Data.SpecialFriendRewardSendMaxCount;
        // Despite its name, this is the number of special gifts already sent; with a maximum of 3
        // and 1 sent, the label reads "(2/3)".
        var remain = G.Uc.User.SpecialFriendRewardSendCount;
        return _isSpecial
            ? Nls.Str("특별 선물 취소하기")
            : Nls.Format("특별 선물하기 ({0}/{1})", total - remain, total);
    }
}
