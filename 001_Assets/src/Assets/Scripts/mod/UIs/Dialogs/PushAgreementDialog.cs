/*
 * Collects two separate consents, one for push and SMS messages and one for night-time ones, and
 * closes only after both have been answered. OnShow resets every button and the completion
 * bitmask. Each answer updates its button pair, stores 1 or 0 in PlayerPrefs and shows a
 * confirmation box stamped with the service date. When that box is dismissed, CheckAndHide sets
 * the answer's bit, and once both bits are set the dialog hides with a true result.
 */
using UnityEngine;
using Core.Utility;

public class PushAgreementDialog : UiDialog
{
    public PushAgreementDialogAccessor Accessor;

    /// <summary>
    /// Bitmask of confirmed answers: 0x01 for the push/SMS answer and 0x02 for the night answer.
    /// </summary>
    private int _doneFlag;

    public override void OnShow(object param)
    {
        _doneFlag = 0;
        Accessor.PushAgreeButton.isEnabled = true;
        Accessor.PushAgreeButton_CheckedSprite.gameObject.SetActive(false);
        Accessor.PushDisagreeButton.isEnabled = true;
        Accessor.PushDisagreeButton_CheckedSprite.gameObject.SetActive(false);
        Accessor.NightPushAgreeButton.isEnabled = true;
        Accessor.NightPushAgreeButton_CheckedSprite.gameObject.SetActive(false);
        Accessor.NightPushDisAgreeButton.isEnabled = true;
        Accessor.NightPushDisAgreeButton_CheckedSprite.gameObject.SetActive(false);
        
        Accessor.Left_Label.text = Nls.Str("푸시 및 SMS 수신 동의");
        Accessor.Left_Description.text = Nls.Str("게임 내 다양한 정보와 이벤트에 대한 소식을 전달해 드리기 위해 푸시 및 SMS 수신에 동의하시겠습니까?");
        Accessor.Right_Description.text = Nls.Str("오후 9시 ~ 오전 8시에도 게임 내 다양한 정보와 이벤트 푸시 및 SMS 수신에 동의하시겠습니까?");
        Accessor.Right_Label.text = Nls.Str("야간 수신 동의");
    }

    /// <summary>
    /// The empty override ignores the back button, so within this class the dialog is hidden only
    /// through CheckAndHide.
    /// </summary>
    public override void OnBackButtonClick()
    {
    }

    public void OnPushAgreementButtonClick()
    {
        SetPushAgreement(true);
    }

    public void OnPushDisagreementButtonClick()
    {
        SetPushAgreement(false);
    }

    public void OnNightPushAgreementButtonClick()
    {
        SetNightPushAgreement(true);
    }

    public void OnNightPushDisagreementButtonClick()
    {
        SetNightPushAgreement(false);
    }

    private void SetPushAgreement(bool agree)
    {
        var now = Clock.ServiceNow;

        // The chosen button is disabled and shows its check sprite, while the other is re-enabled.
        // This lets the player switch answers, and each switch overwrites the stored preference.
        Accessor.PushAgreeButton.isEnabled = !agree;
        Accessor.PushAgreeButton_CheckedSprite.gameObject.SetActive(agree);
        Accessor.PushDisagreeButton.isEnabled = agree;
        Accessor.PushDisagreeButton_CheckedSprite.gameObject.SetActive(!agree);

        PlayerPrefs.SetInt("PushSigned_Receive", agree ? 1 : 0);

        var agreeText = agree ? Nls.Str("푸시 및 SMS 수신이 허용되었습니다.") : Nls.Str("푸시 및 SMS 수신이 거부되었습니다.");
        var msg = Nls.Str("푸시 및 SMS 수신 동의");

        // Appends the service-clock date as year.month.day in parentheses on a second line of the
        // confirmation text.
        agreeText += "\n" + now.ToString("(yyyy.MM.dd)");

        // The callback ignores the result, so any way of closing the box counts as confirming this
        // answer.
        UiMessageBox.ShowMessageBox(agreeText, msg, result => CheckAndHide(0x01));
    }

    public void SetNightPushAgreement(bool agree)
    {
        var now = Clock.ServiceNow;

        Accessor.NightPushAgreeButton.isEnabled = !agree;
        Accessor.NightPushAgreeButton_CheckedSprite.gameObject.SetActive(agree);
        Accessor.NightPushDisAgreeButton.isEnabled = agree;
        Accessor.NightPushDisAgreeButton_CheckedSprite.gameObject.SetActive(!agree);

        PlayerPrefs.SetInt("PushSigned_ReceiveNight", agree ? 1 : 0);

        var agreeText = agree ? Nls.Str("야간 푸시 및 SMS 수신이 허용되었습니다.") : Nls.Str("야간 푸시 및 SMS 수신이 거부되었습니다.");
        var msg = Nls.Str("야간 수신 동의");

        agreeText += "\n" + now.ToString("(yyyy.MM.dd)");

        UiMessageBox.ShowMessageBox(agreeText, msg, result => CheckAndHide(0x02));
    }

    private void CheckAndHide(int flag)
    {
        // OR-ing makes repeat answers harmless. Two push answers still leave 0x01, and a later
        // night answer gives 0x03, which hides the dialog.
        _doneFlag |= flag;
        if (_doneFlag == 0x03)
        {
            Hide(true);
        }
    }
}
