/*
 * Static helpers that fill NGUI widgets from game data: star rows, experience and progress bars,
 * level bonus labels, clamped text, button and tab enable states, and the screen fit against a
 * base resolution. The bars show a fraction and a current/max label until the level or count
 * reaches its cap, then show MAX and a full bar.
 */
using System;
using System.Linq;
using UnityEngine;


static class UiUtility
{
    public static string GetActiveSkillText(GameCommon.Model.UserItem item)
    {
        var character = item.GetDescriptor();
        // Empty when the descriptor has no active skill.
        return character.ActiveSkill != null ?
            string.Format("{0}", character.ActiveSkill.Name) : string.Empty;
    }

    public static void SetStarGradeInfo(int grade, UISprite starSprite)
    {
        // Fills a single sprite in sevenths and shifts it by half the unfilled width; grade 4 on a
        // 140-wide sprite gives fill 4/7 and an x offset of 3/7 × 140 × 0.5 = 30.
        starSprite.fillAmount = grade / 7f;
        starSprite.transform.SetLocalPositionX(
            (1 - starSprite.fillAmount) * starSprite.width * 0.5f);
    }

    public static void SetStarGradeInfoCenter(
        GameObject parent, GameObject starTemplate, int grade, float width)
    {
        // Starts half the row's span left of zero, so grade 3 with width 20 places stars at -20, 0
        // and 20.
        SetStarGradeInfo(parent, starTemplate, grade, (grade - 1) * width * -0.5f, width);
    }

    public static void SetStarGradeInfoLeft(
        GameObject parent, GameObject starTemplate, int grade, float width)
    {
        SetStarGradeInfo(parent, starTemplate, grade, 0, width);
    }

    private static void SetStarGradeInfo(
        GameObject parent, GameObject starTemplate, int grade, float startX, float width)
    {
        // The template itself stays hidden. Each clone's depth is the template's depth plus its
        // index, so later stars draw above earlier ones. A grade of zero or less leaves the parent
        // with no stars.
        starTemplate.gameObject.SetActive(false);
        var depth = starTemplate.GetComponent<UISprite>().depth;

        parent.DestroyChildAll();
        for (int i = 0; i < grade; ++i)
        {
            var star = NGUITools.AddChild(parent, starTemplate);
            star.transform.SetLocalPositionX(startX + i * width);
            star.GetComponent<UISprite>().depth = depth + i;
            star.gameObject.SetActive(true);
        }
    }

    public static void SetItemExpInfo(GameCommon.Model.UserItem item,
        UIProgressBar expBar, UILabel expLabel, bool percentage = false)
    {
        SetItemExpInfo(item.Character, item.Exp, (int)item.Level, (int)item.MaxLevel,
            expBar, expLabel, percentage);
    }

    public static void SetItemExpInfo(GameCommon.Data.Character character, int exp, int level,
        int maxLevel, UIProgressBar expBar, UILabel expLabel, bool percentage = false)
    {
        // The threshold for the current level comes from the character's own exp table.
        var maxExp = GameCommon.Data.GameRule.Data.GetCharacterLevelExp(
            character.ExpTableId, level);
        SetExpInfo(exp, level, maxExp, maxLevel, expBar, expLabel, percentage);
    }

    public static void SetUserExpInfo(
        float exp, int level, UIProgressBar expBar, UILabel expLabel)
    {
        if (level == 0)
        {
            // With all zeros, SetExpInfo compares 0 < 0, which is false, so the label reads MAX
            // and the bar is full.
            SetExpInfo(0, 0, 0, 0, expBar, expLabel);
        }
        else
        {
            var maxExp = GameCommon.Data.UserLevel.Table[
                GameCommon.Data.EidHelper.MakeUserLevelId(level)].Exp;
            // The cap is the number of entries in the user level table.
            SetExpInfo(exp, level, maxExp, GameCommon.Data.UserLevel.Table.Count, expBar, expLabel);
        }
    }

    private static void SetExpInfo(float exp, int level, float maxExp, int maxLevel,
        UIProgressBar expBar, UILabel expLabel, bool percentage = false)
    {
        // Example: exp 30 of maxExp 120 gives 30/120, or 25% with percentage, and a bar value of
        // 0.25. At or above maxLevel the label is MAX instead.
        if (level < maxLevel)
        {
            expLabel.text = percentage ? string.Format("{0:0%}", exp / maxExp) :
                string.Format("{0}/{1}", (int)exp, (int)maxExp);
            expBar.value = exp / maxExp;
        }
        else
        {
            expLabel.text = "MAX";
            expBar.value = 1;
        }
    }

    public static void SetUserLevelBonus(int level,
        UILabel levelLabel, UILabel hpLabel, UILabel staminaLabel, UILabel groupFriendCountLabel)
    {
        var userLevelData = GameCommon.Data.UserLevel.Table[
            GameCommon.Data.EidHelper.MakeUserLevelId(level)];
        if (levelLabel != null)
        {
            levelLabel.text = level.ToString();
        }
        hpLabel.text = (GameCommon.Data.GameRule.Data.BaseTankHp + userLevelData.HpBonus).ToString();
        staminaLabel.text = (GameCommon.Data.GameRule.Data.StaminaBaseCount + userLevelData.StaminaBonus).ToString();
        // The base group size is indexed by the current user's VIP level, not by the level
        // argument; only levelLabel may be null.
        groupFriendCountLabel.text = (GameCommon.Data.GameRule.Data.GroupBaseSizes[(int)G.Uc.User.VipLevel] + userLevelData.GroupFriendCountBonus).ToString();
    }

    public static void SetItemTranscendExpInfo(GameCommon.Model.UserItem item,
        UIProgressBar expBar, UILabel expLabel)
    {
        if (item.Transcendence < GameCommon.Data.GameRule.Data.TranscendenceMax)
        {
            var maxExp = GameCommon.Data.GameRule.Data.TranscendenceLevelExp;
            expLabel.text = string.Format("{0}/{1}", item.TranscendenceExp, maxExp);
            // Cast to float so the ratio is not truncated by integer division.
            expBar.value = (float)item.TranscendenceExp / maxExp;
        }
        else
        {
            expLabel.text = "MAX";
            expBar.value = 1;
        }
    }

    public static void SetVipPointSlider(int vipLevel, int vipPoint,
        UIProgressBar bar, UILabel barLabel)
    {
        if (vipLevel < GameCommon.Data.GameRule.Data.VipLevelPoints.Length)
        {
            // Each entry is the point target for that VIP level; a level at or beyond the array
            // length counts as maxed.
            var maxExp = GameCommon.Data.GameRule.Data.VipLevelPoints[vipLevel];
            barLabel.text = string.Format("{0}/{1}", vipPoint, maxExp);
            bar.value = (float)vipPoint / maxExp;
        }
        else
        {
            barLabel.text = "MAX";
            bar.value = 1;
        }
    }

    public static void SetClampedLabel(UILabel label, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            label.text = string.Empty;
            return;
        }
        label.text = text;
        // The processed text is what the label renders after fitting. If it differs from the
        // input, its last two characters become "..", so ABCDEF turns into ABCD... Empty or null
        // input just clears the label.
        var clampedText = label.processedText;
        if (clampedText != text)
        {
            label.text = clampedText.Substring(0,
                clampedText.Length - 2) + "..";
        }
    }

    public static void SetButtonEnable(GameObject go, bool enable)
    {
        var controlButton = go.GetComponent<UIButton>();
        // go must carry a UIButton. Only labels that use a gradient are tinted, white when enabled
        // and grey when disabled.
        controlButton.isEnabled = enable;

        var labels = go.GetComponentsInChildren<UILabel>(true);
        foreach (var label in labels)
        {
            if (label.applyGradient)
            {
                label.color = enable ?
                    new Color(1, 1, 1, 1) : new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
    }

    public static void SetTabButtonEnable(GameObject go, bool enable)
    {
        SetButtonEnable(go, enable);

        var controlButton = go.GetComponent<UIButton>();

        // Only direct children are visited, and their label colors override what SetButtonEnable
        // set.
        for (var i = 0; i < go.transform.childCount; ++i)
        {
            var child = go.transform.GetChild(i);
            var label = child.GetComponent<UILabel>();
            if (label != null)
            {
                label.color = enable ?
                    new Color(0.84705882f, 0.77647059f, 0.65882353f, 1) : new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
            var sprite = child.GetComponent<UISprite>();
            if (sprite != null)
            {
                // UIWidget に関しては SetButtonEnable でやってくれない（5.6）
                if (controlButton == null || controlButton.tweenTarget != sprite.gameObject)
                {
                    // The sprite that is the button's tween target is skipped and left to the
                    // button.
                    sprite.color = enable ?
                    new Color(1, 1, 1, 1) : new Color(0.6f, 0.6f, 0.6f, 1);
                }
            }
        }
    }

    public static void ApplyTabButtonLabel(UILabel label, bool selected)
    {
        if (selected)
        {
            label.color = Color.white;
            label.effectColor = new Color(0.33333333f, 0.09803922f, 0.0627451f, 1);
        }
        else
        {
            // Same tan color as an enabled label in SetTabButtonEnable.
            label.color = new Color(0.84705882f, 0.77647059f, 0.65882353f, 1);
            label.effectColor = new Color(0.34509804f, 0.25490196f, 0.20784314f, 1);
        }
    }

    public static void SetButtonEnableWithUnlockToolTip(GameObject go, UnlockToolTip toolTip,
        Func<GameCommon.Model.TrackableUserData, bool> checkFunc, int stageId)
    {
        // Enables the button exactly when the tooltip check returns true.
        if (toolTip.CheckEnterableOrSetToolTip(checkFunc, stageId))
        {
            SetButtonEnable(go, true);
        }
        else
        {
            SetButtonEnable(go, false);
        }
    }

    // 720p と 表示領域のアスペクト比から計算して影響をうける横幅、高さを取得する
    public static UiFitInfo GetUiFitInfo()
    {
        return GetUiFitInfo(1280, 720);
    }

    public static UiFitInfo GetUiFitInfo(int baseWidth, int baseHeight)
    {
        var fitInfo = new UiFitInfo();

        fitInfo.BaseWidth = baseWidth;
        fitInfo.BaseHeight = baseHeight;

        // レターボックスになる方向で計算
        var calcWidth = baseHeight * Screen.width;
        // Compares aspect ratios by cross-multiplying in integers. A 2400x1080 screen against
        // 1280x720 gives 1,728,000 against 1,382,400, so the width overflows and AffectedWidth
        // becomes 720 × 2400 / 1080 = 1600.
        var calcHeight = Screen.height * baseWidth;
        if (calcWidth > calcHeight)
        {
            // 横幅が溢れる
            fitInfo.FitMode = UiFitModeType.WidthOverflow;
            fitInfo.AffectedWidth = baseHeight * Screen.width / Screen.height;
            fitInfo.AffectedHeight = baseHeight;
        }
        else if (calcWidth < calcHeight)
        {
            // 高さが溢れる
            fitInfo.FitMode = UiFitModeType.HeightOverflow;
            fitInfo.AffectedWidth = baseWidth;
            // A 1024x768 screen gives 1280 × 768 / 1024 = 960; integer division truncates any
            // fraction.
            fitInfo.AffectedHeight = (baseWidth * Screen.height) / Screen.width;
        }
        else
        {
            // 溢れなし（アスペクト比が一致している）
            fitInfo.FitMode = UiFitModeType.Complete;
            fitInfo.AffectedWidth = baseWidth;
            fitInfo.AffectedHeight = baseHeight;
        }
        return fitInfo;
    }
}
