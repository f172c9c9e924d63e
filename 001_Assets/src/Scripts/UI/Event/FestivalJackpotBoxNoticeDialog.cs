/*
 * Shows the jackpot box notice with a texture loaded in Awake. It offers to stop showing for the
 * rest of the day by saving the local date as a yyyyMMdd string in PlayerPrefs.
 * GetDontShowForToday matches that string against today's date, so the choice lapses when the date
 * changes.
 */
using System;
using UnityEngine;

/// <summary>잭팟 박스 이벤트 공지</summary>
public class FestivalJackpotBoxNoticeDialog : UiDialog
{
    public UITexture Texture;
    
    public void Awake()
    {
        this.StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(this.Texture, "Event/Notice_JackpotEvent", false));
    }

    public override void OnShow(object param)
    {
    }

    public void OnDoButtonClick()
    {
        this.Hide(true);
    }

    /// <summary>오늘은 열지않기 버튼 핸들러</summary>
    public void OnDontShowDialogButtonClick()
    {
        SetDontShowForToday();
        this.Hide(false);
    }

    public static bool GetDontShowForToday()
    {
        var beforeDate = PlayerPrefs.GetString("FestivalJackpotBoxNoticeDialogOff");
        // No saved value, or a value from another day, yields false, so the notice shows again.
        return beforeDate != null && beforeDate.Equals(DateTime.Now.Date.ToString("yyyyMMdd"));
    }

    public static void SetDontShowForToday()
    {
        PlayerPrefs.SetString("FestivalJackpotBoxNoticeDialogOff", DateTime.Now.Date.ToString("yyyyMMdd"));
        // Save writes the preference to disk at once rather than waiting for application exit.
        PlayerPrefs.Save();
    }
}
