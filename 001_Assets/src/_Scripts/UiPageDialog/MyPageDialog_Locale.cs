/*
 * Builds the language page as a radio group with one option per available locale, and asks for
 * confirmation when the user picks a different one. A confirmed change is sent to the server
 * first. Only after a non-negative reply is the locale stored in PlayerPrefs, localization and
 * fonts reloaded, and the user logged out so the game restarts in the new language. Declining
 * restores the selection to the current locale.
 */
using Core.Utility;
using GameCommon.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LocaleCode = Core.Utility.LocaleCode;

public class MyPageDialog_Locale : TabPage
{
    public GameObject LocaleOptionTemplate;
    public UIRadioGroup LocaleOptions;

    public MyPageDialog_Locale()
    {
        
    }

    public override void OnPageLoad()
    {
        LocaleOptionTemplate.SetActive(false);
        // Old option objects are destroyed before rebuilding, and the template is deactivated so
        // it never shows up as an option itself.
        Utility.DestroyChildAll(LocaleOptions.gameObject);

        var buttons = new List<UIButton>();
        var slotIndex = 0;
        foreach (var locale in GameRule.Data.AvailableLocales)
        {
            var slotObject = NGUITools.AddChild(LocaleOptions.gameObject, LocaleOptionTemplate);
            // Lays options out in two columns 330 units apart, with rows 80 units down; the fourth
            // option (index 3) goes to (330, -80).
            Utility.SetLocalPositionXY(slotObject.transform, (slotIndex % 2) * 330f, (slotIndex / 2) * -80f);
            var slot = Utility.FindChildComponent<UILabel>(slotObject, "Label");
            slot.text = Nls.Str(locale);
            buttons.Add(slotObject.GetComponent<UIButton>());
            slotObject.SetActive(true);

            ++slotIndex;
        }

        LocaleOptions.SetButtons(buttons.ToArray());
        LocaleOptions.ValueChanged += OnValueChanged;
    }

    public override void OnPageShow(object parameter)
    {
        // The radio index is the position in AvailableLocales, which OnValueChanged relies on to
        // map the selection back to a locale.
        LocaleOptions.Value = Array.IndexOf(GameRule.Data.AvailableLocales, G.Uc.User.Locale);
    }

    void OnValueChanged(UIRadioGroup options, int value)
    {
        var locale = GameRule.Data.AvailableLocales[value];
        if (locale == G.Uc.User.Locale)
        {
            return;
        }

        StartCoroutine(ProcessChangeLocale(locale));
    }

    IEnumerator ProcessChangeLocale(LocaleCode locale)
    {
        var dlg = UiMessageBox.ShowQuestionBox(Nls.Format("{0}로 언어 설정을 진행하시겠습니까?", Nls.Str(locale)) + "\n" + string.Format("({0})", Nls.Str("게임이 재실행됩니다.")),
            Nls.Str("언어 설정"),
            UiMessageBox.QuestionType.YesNo);
        yield return StartCoroutine(dlg.WaitForHide());

        if (object.Equals(dlg.ReturnValue, UiMessageBox.QuestionResult.Yes))
        {
            UpdateLocale(locale);
        }
        else
        {
            LocaleOptions.Value = Array.IndexOf(GameRule.Data.AvailableLocales, G.Uc.User.Locale);
        }
    }

    public void UpdateLocale(LocaleCode locale)
    {
        if (G.Uc == null || G.Comm == null)
        {
            return;
        }

        if (locale == G.Uc.User.Locale)
        {
            return;
        }

        // Runs on the application component rather than this page, so the sequence keeps going
        // even if the page is deactivated partway through.
        G.ApplicationComponent.StartCoroutine(ProcessUpdateLocale(locale));
    }

    IEnumerator ProcessUpdateLocale(LocaleCode locale)
    {
        G.Logger.Info("Update Locale");

        G.UiManager.ShowCallingIcon();

        var call = new Communicator.Call(
            new GameCommon.Message.PqUpdateLocale
            {
                Locale = locale,
            }
        );
        yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        // A negative reply code ends the update without touching PlayerPrefs or the loaded
        // localization.
        if (call.Reply.Code < 0)
        {
            G.Logger.WarnFormat("Locale Update to Server Failed");
            G.UiManager.HideCallingIcon();
            yield break;
        }

        PlayerPrefs.SetString("Locale", locale.ToKeyString());
        PlayerPrefs.Save();

        LocalizationManager.Initialize();
        yield return G.ApplicationComponent.StartCoroutine(LocalizationManager.ProcessLoadFont());

        G.UiManager.HideCallingIcon();

        yield return G.ApplicationComponent.StartCoroutine(LogoutTaskProcessor.ProcessLogout(false));
    }
}
