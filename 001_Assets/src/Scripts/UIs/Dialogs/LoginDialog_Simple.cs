/*
 * Tab page for test-account login. It prefills the last user id, saves a non-empty id and closes
 * the LoginDialog with the TestAccount auth type.
 */
using UnityEngine;

using GameCommon.Data;

public class LoginDialog_Simple : TabPage {
	public GameObject IdInput;

	public override void OnPageLoad()
	{
	}

	public override void OnPageShow(object parameter)
	{
		string lastId = PlayerPrefs.GetString("LastUserId", string.Empty);
		if (string.IsNullOrEmpty(lastId) == false)
		{
			IdInput.GetComponent<UIInput>().value = lastId;
		}
	}

	public void OnLoginButtonClick()
	{
		string idValue = IdInput.GetComponent<UIInput>().value;
		if (string.IsNullOrEmpty(idValue))
		{
			// Empty input is ignored without a message, unlike the impersonation page.
			return;
		}

		PlayerPrefs.SetString("LastUserId", idValue);

		var parent = transform.parent.parent.GetComponent<LoginDialog>();
		parent.Hide(AuthType.TestAccount);
	}
}
