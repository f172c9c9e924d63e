/*
 * Fills one row of a horde stage list from the Stage table and the player's progress state for
 * that stage. SetLayout records the state and writes the shared name and recommended power labels.
 * It then picks a reward layout: cleared stages show gold from the wave rewards raised by the
 * larger festival bonus, the current stage shows its ruby clear reward, and locked stages show a
 * lock icon with no count. The Selected setter swaps the button sprites independently of the
 * layout.
 */
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

public class HordeStageTemplate : MonoBehaviour
{
    private const string DefaultSpriteName = "Btn_Horde_LevelNormal";
    private const string SelectedSpriteName = "Btn_Horde_LevelSelect";

    public UIButton Button;
    public UISprite Background;
    public GameObject EventTag;
    public GameObject Lock;
    public UILabel StageName;
    public UILabel RecommendPowerLabel;
    public UISprite RewardFrame;
    public UISprite RewardIcon;
    public UILabel RewardCount;

    private HordeStageState _state;

    public HordeStageState State
    {
        get { return _state; }
    }

    public bool Selected
    {
        set
        {
            // The normal and pressed sprites are set together, so pressing a row does not change
            // its highlight.
            this.Button.normalSprite = value ? SelectedSpriteName : DefaultSpriteName;
            this.Button.pressedSprite = value ? SelectedSpriteName : DefaultSpriteName;
        }
    }

    public void SetLayout(int stageId, HordeStageState state)
    {
        this._state = state;

        // A null result is handled in SetLayout_Common, which shows the unopened placeholder.
        Stage currentStage = Stage.Table.TryGet(stageId);

        SetLayout_Common(currentStage);
        switch (state)
        {
            case HordeStageState.Cleared: SetLayout_Cleared(currentStage); break;
            case HordeStageState.Current: SetLayout_Current(currentStage); break;
            case HordeStageState.Locked: SetLayout_Locked(); break;
        }
    }

    private void SetLayout_Common(Stage currentStage)
    {
        // The last two digits of the id are compared with the configured horde stage count. For
        // example, id 208003 gives 3, so the stage counts as open when HordeStageCount is at least
        // 3; otherwise the name, colour and power fall back to placeholders.
        if (currentStage != null && currentStage.Id % 100 <= GameRule.Data.HordeStageCount)
        {
            StageName.text = Nls.Format("{0} 도전", currentStage.Name);
            StageName.color = GetTitleColor(currentStage.Id);

            RecommendPowerLabel.text = string.Format("{0} {1}",
                Nls.Str("권장 공격력"),
                currentStage.RecommendedAttackPower);
        }
        else
        {
            StageName.text = Nls.Str("미오픈");
            StageName.color = Color.white;
            RecommendPowerLabel.text = "???";
        }
    }

    private void SetLayout_Cleared(Stage stage)
    {
        this.RewardIcon.spriteName = "RewardItem_Gold";
        this.RewardIcon.width = this.RewardIcon.height = 80;
        int goldCount = GetGoldCount(stage);
        float bonusRatio = GetGoldBonusRatio(stage);
        // The gold total is scaled by the bonus and truncated toward zero. For example, 333 gold
        // with a 0.5 bonus gives 499.5, which is shown as 499.
        RewardCount.text = ((int)(goldCount * (1 + bonusRatio))).ToString();
        // The epsilon test treats any positive bonus as an event and shows the event tag.
        if (bonusRatio > float.Epsilon)
        {
            EventTag.SetActive(true);
        }

        Lock.SetActive(false);
        RewardFrame.gameObject.SetActive(true);
    }

    private void SetLayout_Current(Stage stage)
    {
        this.RewardIcon.spriteName = "RewardItem_Ruby";
        this.RewardIcon.width = this.RewardIcon.height = 98;
        int rubyCount = GetRubyCount(stage);
        RewardCount.text = (rubyCount).ToString();

        Lock.SetActive(false);
        RewardFrame.gameObject.SetActive(true);
    }

    private void SetLayout_Locked()
    {
        RewardIcon.spriteName = "Icon_Lock";
        RewardIcon.width = RewardIcon.height = 74;
        RewardCount.gameObject.SetActive(false);
        Lock.SetActive(true);
    }

    private UnityEngine.Color GetTitleColor(int stageId)
    {
        switch (stageId)
        {
            // Ids 208005 and 208006 share the same red, and any other id falls back to the colour
            // used for 208001.
            case 208001:
                return new UnityEngine.Color32(255, 226, 88, 255);
            case 208002:
                return new UnityEngine.Color32(37, 150, 255, 255);
            case 208003:
                return new UnityEngine.Color32(123, 230, 44, 255);
            case 208004:
                return new UnityEngine.Color32(210, 39, 255, 253);
            case 208005:
                return new UnityEngine.Color32(255, 65, 45, 255);
            case 208006:
                return new UnityEngine.Color32(255, 65, 45, 255);
            default:
                return new UnityEngine.Color32(255, 226, 88, 255);
        }
    }

    private int GetRubyCount(Stage stage)
    {
        return stage.HordeClearReward.Value;
    }

    private int GetGoldCount(Stage stage)
    {
        return stage.HordeWaveRewards.Sum(g => g.Value);
    }

    private float GetGoldBonusRatio(Stage stage)
    {
        // The larger of the stage and region festival gold bonuses is taken, and the result is 0
        // when neither reward exists. For example, a stage bonus of 0.2 and a region bonus of 0.5
        // give 0.5.
        float maxBonus = 0f;

        var stageReward = FestivalManager.Instance.StageRewardContext.GetStageReward(G.Uc, stage.Id);
        if (stageReward != null)
        {
            maxBonus = stageReward.GoldBonusRatio;
        }

        var regionReward = FestivalManager.Instance.RegionRewardContext.GetRegionReward(G.Uc, stage.ParentRegion.Id);
        if (regionReward != null)
        {
            maxBonus = Mathf.Max(maxBonus, regionReward.GoldBonusRatio);
        }

        return maxBonus;
    }
}
