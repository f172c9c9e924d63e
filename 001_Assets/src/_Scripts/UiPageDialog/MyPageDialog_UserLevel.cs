/*
 * Fills a tab page with the user's level, experience progress, and the bonuses at the current and
 * next level. Values come from the current user unless an Argument passed as the page parameter
 * overrides both level and exp.
 */
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using System;
using UnityEngine;

public class MyPageDialog_UserLevel : TabPage
{
    public UILabel UserLevelLabel;
    public UILabel UserExpLabel;
    public UILabel RequiredExpLabel;
    public UISlider UserExpSlider;

    public UILabel CurrentLevel;
    public UILabel CurrentHp;
    public UILabel CurrentStamina;
    public UILabel CurrentGroupFriendCount;

    public GameObject NextLevelRoot;
    public UILabel NextLevel;
    public UILabel NextHp;
    public UILabel NextStamina;
    public UILabel NextGroupFriendCount;

    public class Argument
    {
        public int Level;
        public int Exp;
    }

    public override void OnPageShow(object param)
    {
        var level = G.Uc.User.Level;
        var exp = G.Uc.User.Exp;

        // Any non-null parameter must be an Argument, or the cast throws.
        if (param != null)
        {
            var forceValue = (Argument)param;
            level = forceValue.Level;
            exp = forceValue.Exp;
        }

        UserLevelLabel.text = level.ToString();

        UiUtility.SetUserLevelBonus(level, CurrentLevel, CurrentHp, CurrentStamina, CurrentGroupFriendCount);

        UiUtility.SetUserExpInfo(exp, level, UserExpSlider, UserExpLabel);

        // A level equal to the table's row count counts as the top level, so the next-level panel
        // and required-exp label are hidden.
        if (level == UserLevel.Table.Count)
        {
            NextLevelRoot.SetActive(false);
            RequiredExpLabel.gameObject.SetActive(false);
            return;
        }

        UiUtility.SetUserLevelBonus(level + 1, NextLevel, NextHp, NextStamina, NextGroupFriendCount);

        // Required exp is read from the current level's row; with needExp 500 and exp 320 the
        // label shows 180.
        var needExpId = EidHelper.MakeUserLevelId(level);
        var needExpTable = UserLevel.Table;
        var needExp = needExpTable[needExpId].Exp;
        RequiredExpLabel.text = Nls.Format("다음 레벨까지 필요 경험치: {0}", needExp - exp);
    }
}
