/*
 * Shows the stage list of one region. OnShow records the region id in the shared main context,
 * titles the dialog and fills the scroll view, whose stage callback closes the dialog with the
 * chosen stage id as its result. Whether the scroll view also receives the index of the region's
 * last stage depends on how far the user has progressed. In the first region, for users of rank 1
 * or lower, a tutorial indicator is placed on a stage's start button, either at once or when the
 * tutorial-sequence-end event arrives.
 */
using System;
using System.Collections;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;
using Region = GameCommon.Data.Region;
using Stage = GameCommon.Data.Stage;
using RegionType = GameCommon.Data.RegionType;
using static TutorialToolkit;
using System.Collections.Generic;
using GameCommon.Message;

/// <summary>
/// 스테이지 선택 화면.
/// </summary>
public class NormalRegionDialog : UiDialog
{
    public UILabel TitleLabel;
    public RegionScrollView RegionScrollView;

    private Region _region;

    private void OnEnable()
    {
        // Paired with OnDisable, which drops every listener this object registered, so reopening
        // the dialog does not stack handlers.
        G.EventSystem.RegisterListener<TutorialSequenceEnd>(OnTutorialSequenceEnd);
    }

    private void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    public override void OnShow(object param)
    {
        var argument = (Argument)param;
        
        _region = argument.RegionDesc;
        G.MainContext.RegionId = _region.Id;
        TitleLabel.text = _region.ToLocaleString();

        // Progress is read from SuperiorMaxStage for Stage-type regions and from MaxStage
        // otherwise; when no stage is found (null), the else branch runs.
        var currentStage = _region.Type == RegionType.Stage ? Stage.Table.TryGet(G.Uc.User.SuperiorMaxStage) : Stage.Table.TryGet(G.Uc.User.MaxStage);
        var enabledHardButton = _region.GetClearRewards().Any();

        // 다음 지역 스테이지의 3번째를 달성했을 때 하드 난이도를 열어줌.
        if (currentStage != null && 
            (currentStage.ParentRegion.Id > _region.Id ||
            (currentStage.ParentRegion.Id == _region.Id && !enabledHardButton && currentStage.OrdinalNumber >= 4) ||
            (currentStage.ParentRegion.Id == _region.Id && enabledHardButton && currentStage.OrdinalNumber >= 3)))
        {
            // Example: in a region with clear rewards, progress at its third stage (OrdinalNumber
            // 3) qualifies, while a region without rewards needs the fourth; progress in any
            // region with a higher id always qualifies.
            RegionScrollView.Show(_region, 5f, stageId =>
            {
                this.Hide(stageId);
            },
            _region.Stages.Length - 1);
        }
        else
        {
            RegionScrollView.Show(_region, 5f, stageId =>
            {
                this.Hide(stageId);
            },
            null);
        }

        // 본스테이지 튜토리얼 단계일 경우 다이얼로그 위에 튜토리얼 나비가 다시 보여져야함. 하지만 튜토리얼 진행중엔 백버튼 입력을 막기 때문에 예외처리 추가.
        if (G.MainContext.TutorialSequenceId == 0)
        {
            StartCoroutine(ProcessShowIndicator());
        }
    }

    public override void OnHide()
    {
        RegionScrollView.Clear();
    }

    void OnTutorialSequenceEnd()
    {
        StartCoroutine(ProcessShowIndicator());
    }

    IEnumerator ProcessShowIndicator()
    {
        if (_region.Id != EidTable.Region.FirstRegion)
            yield break;

        if (G.Uc.User.Rank > 1)
            yield break;

        GameObject go = null;
        while (go == null)
        {
            // Polls once per frame until the slot exists; the slot index is MaxStage modulo 10, so
            // MaxStage 13 selects slot 3.
            go = RegionScrollView.Slots.GetItemGameObject(G.Uc.User.MaxStage % 10);
            yield return null;
        }

        var startButton = go.GetComponent<StageSlotTemplate>().StartButton;
        Toolkit.PlayIndicator(startButton.gameObject, RegionScrollView.Slots.GetComponent<UIPanel>(),
            TutorialIndicator.Type.Upper);
    }

    public class Argument
    {
        public Region RegionDesc;
    }
}
