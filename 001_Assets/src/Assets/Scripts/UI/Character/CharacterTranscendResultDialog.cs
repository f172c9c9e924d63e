/*
 * Shows the result of a transcendence. OnShow reads the Argument, fills in name, stars and
 * portrait, sets the lucky bonus labels by comparing GainedExp with
 * GameRule.Data.TranscendenceExp, and starts ProcessShow. ProcessShow runs the max level count-up,
 * slides StatsAfter into place, then reveals the before stats, the description, the arrow and the
 * close button. A background click sets _skipAnimationRequested, which cuts the count-up short and
 * speeds up the slide. OnHide restores the starting layout for the next show.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using Holoville.HOTween;
using UnityEngine;

public class CharacterTranscendResultDialog : UiDialog
{
    public class Argument
    {
        public UserItem ItemBefore;
        public UserItem ItemAfter;
        public int GainedExp;
    }

    public CharacterTranscendResultDialogAccessor Accessor;

    Argument _arg;

    private CharacterPortrait _characterPortrait;
    public CharacterPortrait CharacterPortrait
    {
        get
        {
            // The component is fetched once and then cached.
            return _characterPortrait ?? (_characterPortrait = Accessor.Character_Portrait.GetComponent<CharacterPortrait>());
        }
    }

    bool _skipAnimationRequested = false;

    public override void OnShow(object param)
    {
        _arg = (Argument)param;

        UserItem item = _arg.ItemAfter;

        _skipAnimationRequested = false;

        Accessor.Character_NameLabel.text = item.GetDescriptor().Name;

        UiUtility.SetStarGradeInfoCenter(Accessor.Character_StarsRoot,
                                Accessor.Character_StarImageTemplate.gameObject,
                                item.GetDescriptor().Grade,
                                42.0f);

        CharacterPortrait.SetCharacterAsync(item.CharacterId, portrait =>
        {
            portrait.PlayAnimation("Idle", true, false);
            Accessor.Character_Shadow.width = (int)(portrait.Spine.GetBounds().size.x * 0.8);
        });

        // The bonus shows when GainedExp exceeds entry 0. The label text is chosen by exact
        // equality with entry 1 or 2, and any other value leaves the labels unchanged.
        bool isLucky = _arg.GainedExp > GameRule.Data.TranscendenceExp[0];
        Accessor.LuckyBonus.SetActive(isLucky);

        if (_arg.GainedExp == GameRule.Data.TranscendenceExp[1])
        {
            Accessor.LuckyBonus_SeccessLabel.text = Nls.Str("대성공");
            Accessor.LuckyBonus_ExpBonusLabel.text = Nls.Str("경험치 2배");
        }
        else if (_arg.GainedExp == GameRule.Data.TranscendenceExp[2])
        {
            Accessor.LuckyBonus_SeccessLabel.text = Nls.Str("초대성공");
            Accessor.LuckyBonus_ExpBonusLabel.text = Nls.Str("경험치 20배");
        }

        Accessor.ChangeSignArrow.Initialize();

        StartCoroutine(ProcessShow());
    }

    public override void OnHide()
    {
        Accessor.StatsBefore.gameObject.SetActive(false);
        Accessor.CloseButton.gameObject.SetActive(false);
        Accessor.SkipDesciption.gameObject.SetActive(false);
        Accessor.DescLabel.gameObject.SetActive(false);
        Accessor.ChangeSignArrow.gameObject.SetActive(false);
        // StatsAfter is moved back to the position that ProcessShow tweens away from.
        Accessor.StatsAfter.transform.localPosition = new Vector3(123.0f, -50.0f);

        Accessor.ChangeSignArrow.Stop();

        G.UiNoticeManager.ShowNotice();
    }

    public override void OnBackButtonClick()
    {
        // The back button is ignored until ProcessShow has revealed the close button.
        if (Accessor.CloseButton.gameObject.activeSelf)
        {
            base.OnBackButtonClick();
        }
    }

    IEnumerator ProcessShow()
    {
        UserItem baseItem = _arg.ItemBefore;
        UserItem targetItem = _arg.ItemAfter;

        Accessor.StatsAfter_LevelLabel.text = string.Format("{0}", targetItem.MaxLevel);

        yield return StartCoroutine(ProcessTranscendAnimation());

        // A skip shortens the slide from 1.0 to 0.4 seconds, and the wait below matches the tween.
        float statsMoveDuration = (_skipAnimationRequested) ? 0.4f : 1.0f;
        TweenUtility.TweenTo(Accessor.StatsAfter.transform, "localPosition", new Vector3(430.0f, -41.0f), statsMoveDuration, easeType: EaseType.EaseOutExpo);

        yield return new WaitForSeconds(statsMoveDuration);

        Accessor.StatsBefore_LevelLabel.text = string.Format("{0}", baseItem.MaxLevel);
        Accessor.StatsBefore.gameObject.SetActive(true);

        Accessor.DescLabel.text = "[dac077]" + Nls.Format("{0}의 초월이 성공하였습니다.", baseItem.Character.Name) + "\n" +
                Nls.Format("최대 레벨이 [+up]{0}[-]로 상승 하였습니다.", targetItem.MaxLevel);

        Accessor.DescLabel.gameObject.SetActive(true);

        Accessor.ChangeSignArrow.gameObject.SetActive(true);
        Accessor.ChangeSignArrow.Play();

        Accessor.CloseButton.gameObject.SetActive(true);
        Accessor.SkipDesciption.gameObject.SetActive(false);
    }

    /// <summary>
    /// Every 0.15 seconds the display alternates: first the level goes up and is shown enlarged to
    /// 1.25 and coloured, then the scale and colour are restored and count drops. Each level step
    /// therefore takes about 0.3 seconds, so 50 to 60 takes about 3 seconds. The loop ends when
    /// count reaches zero or a skip is requested, and the final label always shows the target
    /// MaxLevel at normal scale.
    /// </summary>
    IEnumerator ProcessTranscendAnimation()
    {
        UserItem baseItem = _arg.ItemBefore;
        UserItem targetItem = _arg.ItemAfter;

        float elapsedTime = 0.0f;
        float scaleAnimationDuration = 0.15f;
        bool isBig = true;

        int baseMaxLevel = baseItem.MaxLevel;
        int count = targetItem.MaxLevel - baseItem.MaxLevel;
        for ( ; ; )
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= scaleAnimationDuration)
            {
                if(count == 0)
                {
                    break;
                }
                if (isBig)
                {
                    baseMaxLevel += 1;
                    Accessor.StatsAfter_LevelLabel.text = string.Format("[ffeb00]{0}[-]", baseMaxLevel);
                    Accessor.StatsAfter_LevelLabel.transform.localScale = Vector3.one * 1.25f;
                }
                else
                {
                    count -= 1;
                    Accessor.StatsAfter_LevelLabel.transform.localScale = Vector3.one;
                    Accessor.StatsAfter_LevelLabel.text = string.Format("[ffffff]{0}[-]", baseMaxLevel);

                }
                isBig = !isBig;

                // Subtracting rather than resetting carries leftover time into the next tick,
                // though at most one tick runs per frame.
                elapsedTime -= scaleAnimationDuration;
            }

            if(_skipAnimationRequested)
            {
                break;
            }
            yield return null;
        }

        Accessor.StatsAfter_LevelLabel.text = string.Format("[ffeb00]{0}", targetItem.MaxLevel);
        Accessor.StatsAfter_LevelLabel.transform.localScale = Vector3.one;
    }

    public void OnBackgroundClick()
    {
        // ProcessTranscendAnimation checks this flag every frame, and ProcessShow reads it once to
        // pick the slide duration.
        _skipAnimationRequested = true;
    }
}
