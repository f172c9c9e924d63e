/*
 * Fills one stage row: ConstructSlot sets the name, stamina cost, clear rank, lock state and row
 * width, then clones the reward template once per shown reward. The start button carries the Stage
 * as its bound parameter. Clicking it runs the entry checks, stores the stage id in G.MainContext,
 * calls the optional callback, then plays any entrance talk boxes before moving to the
 * Adventure_Team page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class StageSlotTemplate : MonoBehaviour
{
    public UILabel NameLabel;
    public UILabel StaminaLabel;
    public FriendProfile FriendProfile;
    public AdventureStageEventTag EventTag;
    public UISprite RankTag;
    public UIButton StartButton;
    public GameObject IconLock;
    public GameObject Unlock;
    public UISprite Background;
    public UISprite DivisionLine;
    public GameObject Rewards;
    public StageRewardSlotAccessor RewardTemplate;

    /// <summary>
    /// Optional callback set by ConstructSlot; it may be null and receives the stage id once the
    /// entry checks pass.
    /// </summary>
    private Action<int> _onStartStage;

    public GameObject DiscountTag;
    public UILabel DiscountLabel;

    public void ConstructSlot(Stage stageDesc, float slotMax, Action<int> onStartStage = null)
    {
        _onStartStage = onStartStage;

        // 스테이지 이름 세팅
        NameLabel.text = stageDesc.ToLocaleString();

        // 필요한 스태미나 세팅
        StaminaLabel.text = stageDesc.GetRequiredStamina(false, stageDesc.IsDiscountable(G.Uc, G.DeveloperMode)).ToString();
        
        // 클리어 랭크 세팅
        // 시나리오일 경우 달리기 게임은 건너 뜀
        if (stageDesc.Type == RegionType.Story || stageDesc.Type == RegionType.Event)
        {
            var grade = G.Uc.GetStageGrade(stageDesc.GradeId);
            //Grade가 6개인데 5개밖에 지원하지 않기 때문에 꼼수를 사용해서 보정.
            if (grade > UserStageGrade.SGrade) { grade = UserStageGrade.SGrade; }
            RankTag.gameObject.SetActive(true);
            // Formatting the enum gives the grade's name, so each clamped grade maps to its own
            // sprite.
            RankTag.spriteName = string.Format("StageClear_Grade_{0}", grade);
        }
        else
        {
            RankTag.gameObject.SetActive(false);
        }

        // 시작 버튼 세팅.
        var prevStage = stageDesc.PreviousStage;
        // A stage with no previous stage is treated as if its predecessor were cleared.
        var prevStageCleared = prevStage == null || G.Uc.IsStageCleared(prevStage.Id);

        if (stageDesc.IsEnterable(G.Uc, G.Uc.User.MaxStage, G.Uc.User.SuperiorMaxStage, prevStageCleared, G.DeveloperMode))
        {
            StartButton.isEnabled = true;
            IconLock.SetActive(false);
            Unlock.SetActive(true);
            Utility.BindOnClick(StartButton, OnStartButtonClick, stageDesc);
            DiscountTag.SetActive(stageDesc.IsDiscountable(G.Uc, G.DeveloperMode));
            // P0 shows the rate as a whole percentage, so 0.2 shows as 20 with a percent sign.
            DiscountLabel.text = string.Format("{0:P0}", GameRule.Data.RegionDiscountRate);
        }
        else
        {
            StartButton.isEnabled = false;
            IconLock.SetActive(true);
            Unlock.SetActive(false);
        }
        // Each slot beyond four adds 70 units, matching the 70-unit reward spacing. With slotMax 6
        // this is 140, so the width is 655, the name sits at x -642 and the rewards at -607.
        // slotMax 3 gives -70 and narrows the row to 445.
        float tempSlotWidth = (slotMax - 4) * 70;

        // 슬롯 배경 사이즈 설정. 보상이 적은 스테이지의 경우 조금 줄여준다.
        Background.width = DivisionLine.width = Mathf.FloorToInt(515 + tempSlotWidth);
        Utility.SetLocalPositionX(NameLabel.gameObject.transform, (-502 - tempSlotWidth));
        Utility.SetLocalPositionX(Rewards.transform, (-467 - tempSlotWidth));
        EventTag.StageId = stageDesc.Id;
        // When the event tag is active, the row shows 5 rewards instead of 6.
        BuildRewardSlots(stageDesc, EventTag.gameObject.activeSelf ? 5 : 6);
        FriendProfile.FriendList = G.Uc.GetFriendListInStage(stageDesc.Id);
    }

    /// <summary>
    /// Keeps only characters, soul stones and items that have a RewardBag sprite in the template
    /// atlas, then appends first-clear rewards while the stage is uncleared. Regular rewards come
    /// first, so the limit can cut clear rewards: 4 regular and 3 clear with a limit of 5 show 4
    /// regular and 1 clear.
    /// </summary>
    private void BuildRewardSlots(Stage stageDesc, int maxRewardCount)
    {
        var itemList = new List<StageReward>();
        if (stageDesc.Rewards != null)
        {
            foreach (var reward in stageDesc.Rewards)
            {
                // 스테이지 보상 테이블 중 캐릭터와 보옥/아이템
                switch (reward.Goods.Type)
                {
                    case GoodsType.Character:
                    case GoodsType.Item:
                    case GoodsType.SoulStone:
                        break;
                    default:
                        continue;
                }

                if (reward.Goods.Type == GoodsType.Item)
                {
                    var atlas = this.RewardTemplate.ProductSlot.IconImage.atlas;

                    // 보상 테이블의 아이템이지만 UIAtlas에는 포함되지 않은 아이템인 경우 보상에서 제외한다.
                    var sprite = atlas.GetSprite(string.Format("RewardBag_{0}", reward.Goods.Value));
                    if (sprite == null)
                    {
                        continue;
                    }
                }

                itemList.Add(new StageReward { Item = reward.Goods, IsClearReward = false });
            }
        }

        // 처음 클리어시 보상 리스트 추가
        var grade = G.Uc.GetStageGrade(stageDesc.GradeId);
        if (grade == UserStageGrade.NotCleared)
        {
            if (stageDesc.ClearRewards != null)
                itemList.AddRange(stageDesc.ClearRewards.Select(reward => new StageReward { Item = reward, IsClearReward = true }));
        }

        // 보상 슬롯 만들기
        int i = 0;
        // Each shown reward becomes a copy of the template under Rewards, 70 units to the right of
        // the previous one.
        foreach (var item in itemList.Take(maxRewardCount))
        {
            var child = NGUITools.AddChild(Rewards, RewardTemplate.gameObject);
            NGUITools.AdjustDepth(child, 50);
            child.transform.localPosition = new Vector3(i*70, 0, 0);
            child.transform.localScale = RewardTemplate.transform.localScale;
            child.SetActive(true);

            var accessor = child.GetComponent<StageRewardSlotAccessor>();
            accessor.ProductSlot.Goods = item.Item;

            switch (item.Item.Type)
            {
                case GoodsType.Character:
                    accessor.ProductSlot.CharacterSlot.BindClickToDetailDialog();
                    break;
                // 조각을 깨는 스테이지의 경우 보상으로 깨지는 조각이 표시되므로 숫자는 표시하지 않는다.
                case GoodsType.SoulStone:
                    accessor.ProductSlot.SoulStoneSlot.BindClickToDetailDialog();
                    // The count shows only on soul stones from the first-clear list.
                    accessor.ProductSlot.CountLabel.gameObject.SetActive(item.IsClearReward);
                    break;
                default:
                    // Items get the empty slot background and no detail dialog.
                    accessor.EmptySlotBackground.gameObject.SetActive(true);
                    break;
            }
            if (item.IsClearReward)
            {
                accessor.ClearRewardBackground.gameObject.SetActive(true);
            }
            i++;
        }
    }

    private void OnStartButtonClick(GameObject sender)
    {
        var stage = sender.GetBoundParameter<Stage>();

        // 인벤토리에 빈 공간이 남아있지 않으면 진입할 수 없다.
        if (!G.Uc.CheckInventorySize())
        {
            PurchaseInductionDialog.Show(EidTable.ShopProduct.InventorySize, result =>
            {
                // After a successful inventory purchase the handler starts over, so the play-count
                // check still runs.
                if (result)
                    OnStartButtonClick(sender);
            });
            return;
        }

        var region = stage.ParentRegion;
        // A MaxDailyPlayCount of zero or less means there is no daily limit. Otherwise, zero
        // remaining plays blocks entry.
        if (region.MaxDailyPlayCount > 0 && G.Uc.GetRemainingPlayCount(region.Id) == 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("오늘의 도전 횟수를 모두 소모했습니다."), Nls.Str("시작"));
            return;
        }

        // 바로 스테이지 진입 이면 Adventure_Team_page로 넘어간다.
        G.MainContext.StageId = stage.Id;

        if (_onStartStage != null) _onStartStage(stage.Id);

        // The coroutine belongs to the active scene object, so its life does not depend on this
        // slot's GameObject.
        G.ActiveSceneObject.StartCoroutine(ProcessTalkBoxAndStart(stage));
    }

    /// <summary>
    /// Each talk box is awaited in turn: the region intro plays if no stage in the region is
    /// cleared, then the stage intro plays if this stage is uncleared. The first stage of a new
    /// region shows both before the navigation.
    /// </summary>
    private System.Collections.IEnumerator ProcessTalkBoxAndStart(Stage stage)
    {
        SceneObject activeScene = G.ActiveSceneObject;

        // 해당 지역에서 아무 스테이지도 클리어하지 않았으면 지역 인트로 토크박스 발생
        if (stage.ParentRegion.Stages.All(p => G.Uc.GetStageGrade(p.GradeId) == UserStageGrade.NotCleared))
        {
            yield return activeScene.StartCoroutine(TalkBox.ProcessTalkBox(activeScene, TalkSequence.TalkSequenceAppearTime.RegionEntrance,
                stage.ParentRegion.Id));
        }

        // 이 스테이지를 클리어한 적이 없으면 토크박스 발생
        if (G.Uc.GetStageGrade(stage.GradeId) == UserStageGrade.NotCleared)
        {
            yield return activeScene.StartCoroutine(TalkBox.ProcessTalkBox(activeScene, TalkSequence.TalkSequenceAppearTime.StageEntrance, stage.Id));
        }

        G.ActivePageNavigator.GoTo("Adventure_Team", new MainScene_Adventure_Team.Argument
        {
            StageId = stage.Id
        }, null);
    }

    /// <summary>
    /// Pairs a reward with whether it came from the first-clear list, which controls the clear
    /// background and the soul stone count.
    /// </summary>
    private class StageReward
    {
        public Goods Item;
        public bool IsClearReward;
    }
}
