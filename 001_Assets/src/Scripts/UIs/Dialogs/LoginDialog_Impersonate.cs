using System;

using Core.Utility;

using UnityEngine;

using GameCommon.Data;

public class LoginDialog_Impersonate : TabPage {
	public GameObject TokenInput;
	public GameObject LoginButton;

	public override void OnPageLoad()
	{
	}

	public override void OnPageShow(object parameter)
	{
		string lastToken = PlayerPrefs.GetString("LastImpersonateToken", string.Empty);
		if (string.IsNullOrEmpty(lastToken) == false)
		{
			TokenInput.GetComponent<UIInput>().value = lastToken;
		}
	}

	public void OnLoginButtonClick()
	{
		string tokenValue = TokenInput.GetComponent<UIInput>().value;
		if (string.IsNullOrEmpty(tokenValue))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("Token 을 입력하지 않았습니다."), Nls.Str("오류"));
			return;
		}

		if (tokenValue.StartsWith("token://") == false)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("올바른 Token 형식이 아닙니다."), Nls.Str("오류"));
			return;
		}

		PlayerPrefs.SetString("LastImpersonateToken", tokenValue);

		// Expects the page to sit two transforms below the LoginDialog.
		var parent = transform.parent.parent.GetComponent<LoginDialog>();
		parent.Hide(AuthType.Impersonate);
	}
}
