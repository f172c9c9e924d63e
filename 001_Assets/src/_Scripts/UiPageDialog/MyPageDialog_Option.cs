/*
 * Backs the options page, with toggles for music, sound, keeping the screen on, photo visibility
 * and notification categories. Every toggle writes into a local copy of the user's config flags,
 * taken in OnPageShow. OnPageHide compares that copy with the user's flags and, when they differ,
 * stores it on the user, refreshes local notifications and sends it to the server. Music, sound
 * and screen-always also take effect immediately through G.Config. The _isShowing flag makes the
 * handlers ignore values written while the page is being filled.
 */
using System.Collections;
using GameCommon.Message;
using UnityEngine;
using GameCommon.Model;
using Core.Utility;

public class MyPageDialog_Option : TabPage
{
    public UIToggleButton Music;
    public UIToggleButton Sound;
    public UIToggleButton ScreenAlways;

    public UIToggleButton PhotoPublic;
 
	public UIToggleButton ReceiveNotification;
	public UIToggleButton ReceiveNotificationFriendRaid;
	public UIToggleButton ReceiveNotificationHordeRankingEnd;
	public UIToggleButton ReceiveNotificationStaminaRefill;
    public UIToggleButton ReceiveNotificationTakeRubySubscription;

    public UIToggleButton ReceiveNightNotification;
    
    /// <summary>
    /// Deactivated in OnPageLoad and not re-enabled anywhere in this class.
    /// </summary>
    public UnityEngine.GameObject NightPushOptionRoot;

	public UILabel ReceivePushLabel;    

    /// <summary>
    /// True only inside OnPageShow, while toggle values are copied from saved state, so the change
    /// handlers skip those writes.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Boxed working copy of the user's config flags; edits stay here until OnPageHide commits
    /// them.
    /// </summary>
    private object _configFlag;

    public MyPageDialog_Option()
	{
	}

	public override void OnPageLoad()
	{
        NightPushOptionRoot.SetActive(false);
		ReceivePushLabel.text = Nls.Str("전체 푸시 및 SMS");

		Music.ValueChanged += OnChange_Music;
		Sound.ValueChanged += OnChange_Sound;
		ScreenAlways.ValueChanged += OnChange_ScreenAlways;
		
        PhotoPublic.ValueChanged += OnChange_PhotoPublic;
        
        ReceiveNotification.ValueChanged += OnChange_ReceiveNotification;
        ReceiveNotificationFriendRaid.ValueChanged += OnChange_ReceiveNotificationFriendRaid;
        ReceiveNotificationHordeRankingEnd.ValueChanged += OnChange_ReceiveNotificationHordeRankingEnd;
        ReceiveNotificationStaminaRefill.ValueChanged += OnChange_ReceiveNotificationStaminaRefill;
        ReceiveNotificationTakeRubySubscription.ValueChanged += OnChange_ReceiveNotificationTakeRubySubscription;
        ReceiveNightNotification.ValueChanged += OnChange_ReceiveNightNotification;
        
		// The label switch is attached only to these six toggles; the four notification category
		// toggles are not given this handler.
		Music.ValueChanged += SwitchLabelOnChange;
		Sound.ValueChanged += SwitchLabelOnChange;
		ScreenAlways.ValueChanged += SwitchLabelOnChange;
        PhotoPublic.ValueChanged += SwitchLabelOnChange;
        ReceiveNotification.ValueChanged += SwitchLabelOnChange;
        ReceiveNightNotification.ValueChanged += SwitchLabelOnChange;
	}

	public override void OnPageShow(object parameter)
	{
	    _isShowing = true;
        _configFlag = G.Uc != null ? G.Uc.User.UserConfigFlag : 0;

		Music.Value = G.Config.Music;
		Sound.Value = G.Config.Sound;
		ScreenAlways.Value = G.Config.ScreenAlways;

        PhotoPublic.Value = GetConfig(UserConfigFlag.PhotoPublic);

		ReceiveNotification.Value = GetConfig(UserConfigFlag.ReceiveNotification);
        // Category rows are shown only while the master notification flag is set.
        SetReceiveNotificationCriteriaEnable(ReceiveNotification.Value);
        ReceiveNotificationFriendRaid.Value = GetConfig(UserConfigFlag.ReceiveNotificationFriendRaid);
        ReceiveNotificationHordeRankingEnd.Value = GetConfig(UserConfigFlag.ReceiveNotificationHordeRankingEnd);
        ReceiveNotificationStaminaRefill.Value = GetConfig(UserConfigFlag.ReceiveNotificationStaminaRefill);
        ReceiveNotificationTakeRubySubscription.Value = GetConfig(UserConfigFlag.ReceiveNotificationTakeRubySubscription);
        
        ReceiveNightNotification.Value = GetConfig(UserConfigFlag.ReceiveNightNotification);

        _isShowing = false;
    }

	public override void OnPageHide(bool onDestroy)
	{
        // Compares the whole flag set, so turning an option on and back off before leaving sends
        // nothing.
        var configFlag = (UserConfigFlag)(short)this._configFlag;

		if (G.Uc != null && G.Uc.User.UserConfigFlag != configFlag)
		{
            G.Uc.User.UserConfigFlag = configFlag;
            // Local state is updated before the server call and independently of it; a failed
            // request only logs a warning and does not roll the user's flags back.
            G.NotificationManager.RefreshLocalNotification();

            if (G.Uc != null && G.Comm != null)
            {
                G.ApplicationComponent.StartCoroutine(ProcessSendToServer(configFlag));
            }
		}

		base.OnPageHide(onDestroy);
	}

    bool GetConfig(UserConfigFlag flag)
	{
        var configFlag = (UserConfigFlag)(short)_configFlag;
        // A flag reads as set only when every one of its bits is present; for a single-bit flag
        // this is a plain bit test.
        return (configFlag & flag) == flag;
	}

    void SetConfig(UserConfigFlag flag, bool set)
    {
        var configFlag = (UserConfigFlag)(short)_configFlag;
        // Sets bits with OR and clears them with AND against the complement, leaving all other
        // bits as they were.
        _configFlag = set ? (configFlag | flag) : (configFlag & ~flag);
    }

	void OnChange_Music(UIToggleButton sender)
	{
		if (_isShowing)
		{
			return;
		}

        // The flag bit and G.Config are both updated; G.Config is saved and applied right away,
        // while the flag waits for OnPageHide.
        SetConfig(UserConfigFlag.Music, sender.Value);
		G.Config.Music = sender.Value;
		G.Config.Save();
		G.Config.Apply();
	}

	void OnChange_Sound(UIToggleButton sender)
	{
		if (_isShowing)
		{
			return;
		}

        SetConfig(UserConfigFlag.Sound, sender.Value);
		G.Config.Sound = sender.Value;
		G.Config.Save();
		G.Config.Apply();
	}

    void OnChange_ScreenAlways(UIToggleButton sender)
    {
        if (_isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ScreenAlways, sender.Value);
        G.Config.ScreenAlways = sender.Value;
        G.Config.Save();
        G.Config.Apply();
    }

    void OnChange_PhotoPublic(UIToggleButton sender)
    {
        if (_isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.PhotoPublic, sender.Value);
    }

    void OnChange_ReceiveNotification(UIToggleButton sender)
    {
        if (_isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNotification, sender.Value);

        // Switching the master option off turns every category toggle off as well; switching it
        // back on leaves them off for the user to re-enable.
        if (!sender.Value)
        {
            ReceiveNotificationFriendRaid.Value = false;
            ReceiveNotificationHordeRankingEnd.Value = false;
            ReceiveNotificationStaminaRefill.Value = false;
            ReceiveNotificationTakeRubySubscription.Value = false;
        }

        SetReceiveNotificationCriteriaEnable(sender.Value);

        {
            // Every change of this option, on or off, shows a message stating the new state, with
            // the current service date appended.
            var on = (bool)sender.Value;
            var now = Clock.ServiceNow;
            var body = on ? Nls.Str("푸시 및 SMS 수신이 허용되었습니다.") : Nls.Str("푸시 및 SMS 수신이 거부되었습니다.");

            body += "\n" + now.ToString ("(yyyy.MM.dd)");
            UiMessageBox.ShowMessageBox(body, Nls.Str ("전체 푸시 및 SMS"));
        }
    }

    private void SetReceiveNotificationCriteriaEnable(bool enabled)
    {
        ReceiveNotificationFriendRaid.transform.parent.gameObject.SetActive(enabled);
        ReceiveNotificationHordeRankingEnd.transform.parent.gameObject.SetActive(enabled);
        ReceiveNotificationStaminaRefill.transform.parent.gameObject.SetActive(enabled);
        ReceiveNotificationTakeRubySubscription.transform.parent.gameObject.SetActive(enabled);
    }

    void OnChange_ReceiveNotificationFriendRaid(UIToggleButton sender)
    {
        if (this._isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNotificationFriendRaid, sender.Value);
    }

    void OnChange_ReceiveNotificationHordeRankingEnd(UIToggleButton sender)
    {
        if (this._isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNotificationHordeRankingEnd, sender.Value);
    }

    void OnChange_ReceiveNotificationStaminaRefill(UIToggleButton sender)
    {
        if (this._isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNotificationStaminaRefill, sender.Value);
    }

    void OnChange_ReceiveNotificationTakeRubySubscription(UIToggleButton sender)
    {
        if (this._isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNotificationTakeRubySubscription, sender.Value);
    }

    void OnChange_ReceiveNightNotification(UIToggleButton sender)
    {
        if (this._isShowing)
        {
            return;
        }

        SetConfig(UserConfigFlag.ReceiveNightNotification, sender.Value);

        {
            // As with the master option, each change of the night option is confirmed with a dated
            // message box.
            var on = (bool)sender.Value;
            var now = Clock.ServiceNow;
            var body = on ? Nls.Str("야간 푸시 및 SMS 수신이 허용되었습니다.") : Nls.Str("야간 푸시 및 SMS 수신이 거부되었습니다.");

            body += "\n" + now.ToString ("(yyyy.MM.dd)");
            UiMessageBox.ShowMessageBox(body, Nls.Str ("야간 수신 동의"));
        }
    }

    /// <summary>
    /// UIToggleButton의 ValueChanged 메시지를 받아 라벨을 스위치한다.
    /// </summary>
    /// <param name="sender"></param>
	public void SwitchLabelOnChange(UIToggleButton sender)
	{
		//자식 오브젝트가 활성화되는 규칙이고 자식에는 UILabel이 있다.
		UILabel uiLabel = sender.GetComponentInChildren<UILabel>();
		if(uiLabel != null) 
		{
			// Moves the label to the side matching the state: x = 14 when on, -14 when off.
			uiLabel.transform.SetLocalPositionX(sender.Value ? 14 : -14);
			uiLabel.text = (sender.Value ? "ON" : "OFF");
		}
	}

	public void OnFontLicenseButtonClick()
	{
		//font license site
		Application.OpenURL("http://scripts.sil.org/OFL");
	}

    /// <summary>
    /// Static and run on the application component, so it completes after the page is hidden; it
    /// receives the flags committed at hide time.
    /// </summary>
    static IEnumerator ProcessSendToServer(UserConfigFlag flag)
    {
        var call = new Communicator.Call(
            new PqUpdateConfig
            {
                UserConfigFlag = flag,
            }
        );
        // Sent with NoInputBlocking, unlike the locale update, which uses Normal.
        yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));

        if (call.Reply.Code < 0)
        {
            G.Logger.WarnFormat("Config Save To Server Failed");
            yield break;
        }
    }
}
