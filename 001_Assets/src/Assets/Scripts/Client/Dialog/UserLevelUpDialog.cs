/*
 * Shows a level-up dialog. It lists HP, stamina and group friend count for the old and new levels,
 * then loads and plays the level-up spine animation with the new level as its text. The labels are
 * filled before the load is awaited, so they are ready while the animation loads.
 */
using System.Collections;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Model;

public class UserLevelUpDialog : UiDialog
{
    public class Argument
    {
        public int LevelBefore;
        public int LevelAfter;
    }

    public TextSpine LevelUpSplash;
    public UILabel HpBefore;
    public UILabel StaminaBefore;
    public UILabel GroupFriendCountBefore;
    public UILabel HpAfter;
    public UILabel StaminaAfter;
    public UILabel GroupFriendCountAfter;
    
    public override void OnShow(object param)
    {
        var a = (Argument)param;
        StartCoroutine(ProcessShow(a.LevelBefore, a.LevelAfter));
    }

    IEnumerator ProcessShow(int levelBefore, int levelAfter)
    {
        UiUtility.SetUserLevelBonus(levelBefore, null, HpBefore, StaminaBefore,
            GroupFriendCountBefore);
        UiUtility.SetUserLevelBonus(levelAfter, null, HpAfter, StaminaAfter,
            GroupFriendCountAfter);

        // The spine is loaded before it is activated and initialized. Play then puts levelAfter
        // into the "text1" slot.
        yield return StartCoroutine(LevelUpSplash.ProcessLoad("MainSpine/ModelLevelup"));
        LevelUpSplash.gameObject.SetActive(true);

        AudioController.Play("RankUp");
        LevelUpSplash.Initialize();
        LevelUpSplash.Play("Levelup",
            new System.Collections.Generic.Dictionary<string, string>
            {
                {"text1", levelAfter.ToString()}
            });
    }
}
