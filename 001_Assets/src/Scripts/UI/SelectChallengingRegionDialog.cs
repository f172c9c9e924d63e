/*
 * Rebuilds the challenge-mode picker each time it is shown. It clears old buttons, then builds one
 * ButtonInfo for each of the friend raid, horde and endless modes, depending on game-rule enable
 * flags and user eligibility. BuildRegionButtons then clones ButtonTemplate for each entry and
 * lays the clones out in a centered horizontal row. A playable entry navigates to its page and
 * hides the dialog; any other entry is greyed, disabled and shows its unlock condition.
 */
using System.Linq;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class SelectChallengingRegionDialog : UiDialog
{
    public GameObject Buttons;
    public GameObject ButtonTemplate;
    
    public override void OnShow(object param)
    {
        // BuildRegionButtons only adds children, so clearing first keeps repeated OnShow calls
        // from stacking duplicate buttons.
        Utility.DestroyChildAll(Buttons);
        
        var infoList = new System.Collections.Generic.List<ButtonInfo>();

        if (GameRule.Data.EnableFriendRaid)
        {
            // Counts the friend raid instances the current user may enter; the entry's info line
            // shows this number.
            var openedRaidCount = G.FriendRaidInstances.Count(f => f.Value.IsEnterable(G.Uc, G.Uid));
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.FriendRaid,
                CanPlay = GameRule.Data.CanUserPlayFriendRaid(G.Uc.User),
                ShowRaidStamina = true,
                NameText = Region.Table[EidTable.Region.FriendRaid].Name,
                DescriptionText = Nls.Str("절친과 함께 레이드를 토벌하고 메달을 획득하라"),
                ConditionText = GameRule.Data.FriendRaidRequiredStageId.GetDescription(),
                PageName = "FriendRaid_List",
                InfoText = Nls.Str("참여 가능 레이드") + string.Format(" : {0}", openedRaidCount),
            });
        }
        else
        {
            // A switched-off mode still gets an entry, but with CanPlay false and no PageName, so
            // it renders locked with a "preparing update" condition text.
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.FriendRaid,
                CanPlay = false,
                NameText = Region.Table[EidTable.Region.FriendRaid].Name,
                ConditionText = Nls.Str("업데이트 준비 중입니다."),
            });
        }

        if (GameRule.Data.EnableHorde)
        {
            // The event tag is set if either check passes: the horde region has an event stage, or
            // any current region festival covers a region of Challenge type.
            bool showEventTag = FestivalManager.Instance.StageRewardContext.CheckRegionHasEventStage(G.Uc, EidTable.Region.Horde);
            bool showEventTag2 = FestivalManager.Instance.RegionRewardContext.GetFestivals(G.Uc).Any(r =>
                r.RegionIds.Any(i => Region.Table[i].Type == RegionType.Challenge));
            
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.Horde,
                CanPlay = GameRule.Data.CanUserPlayHorde(G.Uc.User),
                ShowEventTag = showEventTag || showEventTag2,
                NameText = Region.Table[EidTable.Region.Horde].Name,
                DescriptionText = Nls.Str("도전적인 난이도의 랭킹 배틀에 참여하라"),
                ConditionText = GameRule.Data.HordeRequiredStageId.GetDescription(),
                PageName = "Adventure_Horde",
                InfoText = Nls.Str("남은 도전 횟수") + string.Format(" : {0}", G.Uc.GetRemainingPlayCount(EidTable.Region.Horde)),
            });
        }
        else
        {
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.Horde,
                CanPlay = false,
                NameText = Region.Table[EidTable.Region.Horde].Name,
                ConditionText = Nls.Str("업데이트 준비 중입니다."),
            });
        }
        
        if (GameRule.Data.EnableEndless)
        {
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.Endless,
                CanPlay = GameRule.Data.CanUserPlayEndless(G.Uc.User),
                NameText = Region.Table[EidTable.Region.Endless].Name,
                DescriptionText = Nls.Str("팀을 태그하며 돌파하는\n끝이 없는 웨이브"),
                ConditionText = GameRule.Data.EndlessRequiredStageId.GetDescription(),
                PageName = "Adventure_Endless",
                InfoText = Nls.Str("무제한 입장 가능"),
            });
        }
        else
        {
            // Unlike the other disabled entries, this one takes its name from a localized
            // placeholder rather than the region table.
            infoList.Add(new ButtonInfo
            {
                RegionId = EidTable.Region.Endless,
                CanPlay = false,
                NameText = Nls.Str("준비중"),
                ConditionText = Nls.Str("업데이트 준비 중입니다."),
            });
        }

        BuildRegionButtons(infoList);

        // Clicks that reach the dialog's root object hide it.
        Utility.BindOnClick(gameObject, p => Hide());
    }

    /// <summary>
    /// Creates one button per entry in enumeration order, places them at fixed spacing, and shifts
    /// the container so the row is centered.
    /// </summary>
    private void BuildRegionButtons(System.Collections.Generic.IEnumerable<ButtonInfo> buttonInfos)
    {
        // Horizontal spacing, in local units, between neighbouring buttons.
        const float distance = 265;
        int count = 0;
        foreach (var info in buttonInfos)
        {
            var go = NGUITools.AddChild(Buttons, ButtonTemplate);
            go.SetActive(true);

            var accessor = go.GetComponent<SelectChallengingRegionDialogButtonAccessor>();

            // The region's Type picks the sprite, so each RegionType shown here needs a sprite
            // named with that suffix.
            var region = Region.Table[info.RegionId];
            
            accessor.Image.spriteName = string.Format("ChallengingRegion_Btn_Image_{0}", region.Type);
            accessor.NameLabel.text = info.NameText;

            if (info.CanPlay)
            {
                // Copied into a local so the click handler captures this entry's page name.
                string pageName = info.PageName;
                Utility.BindOnClick(go.GetComponent<UIButton>(), _ =>
                {
                    G.ActivePageNavigator.GoTo(pageName);
                    Hide();
                });
                accessor.DescriptionLabel.text = info.DescriptionText;
                accessor.InfoLabel.text = info.InfoText;
                
                if (info.ShowRaidStamina)
                {
                    accessor.RaidStamina.SetActive(true);
                    accessor.RaidStamina_Label.text = string.Format("{0}/{1}", G.Uc.User.RaidStamina,
                        G.Uc.User.GetRaidStaminaMaxCount());
                    // Both operands are cast to float so the ratio is not truncated by integer
                    // division; for example, 3 stamina of 5 gives a bar value of 0.6.
                    accessor.RaidStamina_Bar.value = (float) (G.Uc.User.RaidStamina) /
                                                     (float) (G.Uc.User.GetRaidStaminaMaxCount());
                }
            }
            else
            {
                accessor.NameLabel.color = Color.gray;
                accessor.DescriptionLabel.text = info.DescriptionText;
                accessor.DescriptionLabel.effectColor = Color.black;
                // Components are written as 0–255 values divided by 255f to fit Unity's 0–1 colour
                // range.
                accessor.DescriptionLabel.color = new Color(74/255f, 50/255f, 17/255f);
                go.GetComponent<UIButton>().isEnabled = false;
                accessor.LockImage.gameObject.SetActive(true);
                accessor.ConditionLabel.gameObject.SetActive(true);
                accessor.ConditionLabel.text = info.ConditionText;
                accessor.InfoLabel.gameObject.SetActive(false);
            }

            // Button i sits at x = 265·i, so three entries land at 0, 265 and 530.
            go.transform.localPosition = new Vector3(distance * count, 0, 0);
            
            ++count;
        }
        
        // Shifting the container left by half the span centers the row: with three buttons the
        // shift is -132.5·2 = -265, putting them at -265, 0 and 265.
        Utility.SetLocalPositionX(Buttons.transform, (-(distance / 2f)) * (count - 1));
    }

    /// <summary>
    /// Describes one mode button: its region, whether it can be played, optional raid-stamina
    /// display, and the texts and target page to show.
    /// </summary>
    private struct ButtonInfo
    {
        public int RegionId;
        public bool CanPlay;
        public bool ShowRaidStamina;
        public bool ShowEventTag;
        public string NameText;
        public string DescriptionText;
        public string ConditionText;
        public string InfoText;
        public string PageName;
    }
}
