/*
 * A quit dialog that, when shown, can display an image picked at random from the current
 * festival's items. Clicking the image opens its link, and the quit button ends the application.
 * Before use, both URLs have %LANG% replaced by the current language key.
 */
using UnityEngine;
using System;
using System.Collections;

using GameCommon;
using GameCommon.Data;

using System.Collections.Generic;

public class AppQuitDialog : UiDialog
{
    public UITexture FrontImage;
    string _frontImageLinkUrl;

    public override void OnShow(object param)
    {
        StartCoroutine(ProcessShow());
    }

    IEnumerator ProcessShow()
    {        
        var festival = FestivalManager.Instance.AppQuitPopupContext.GetFestival(G.Uc);
        if (festival == null)
            yield break;
    	
        if (festival.Items == null || festival.Items.Length == 0)
            yield break;

        // With integer bounds, Random.Range excludes the maximum, so the index always falls
        // between 0 and Length-1.
        var item = festival.Items[UnityEngine.Random.Range(0, festival.Items.Length)];
        var imageUrl = item.ImageUrl.Replace("%LANG%", LocalizationManager.GetLangKey());
        var linkUrl = item.LinkUrl.Replace("%LANG%", LocalizationManager.GetLangKey());

        G.Logger.InfoFormat("AppQuitDialog: Show ImageUrl={0} LinkUrl={1}", imageUrl, linkUrl);

        try
        {
            FrontImage.GetComponent<WebTexture>().Url = imageUrl;
            _frontImageLinkUrl = linkUrl;
        }
        catch (Exception e)
        {
            G.Logger.Warn("AppQuitDialog got exception.", e);
        }
    }

    public void OnFrontImageClick()
    {
        // If there is no festival, no item, or the assignment failed, the link stays unset and the
        // click is ignored.
        if (string.IsNullOrEmpty(_frontImageLinkUrl))
            return;

        Application.OpenURL(_frontImageLinkUrl);
    }

    public void OnQuitButtonClick()
    {
        Application.Quit();
    }
}
