/*
 * Shows one sign-in button per requested account type, and closes once the platform reports the
 * chosen type as signed in. OnShow builds each button from a fixed per-type table and binds the
 * type to it. The click handler reads that type back and runs the account check as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using static Communicator;
using Core;
using Core.Utility;
using UnityEngine;

public class MultiAuthDialog : UiDialog
{
	public class Argument
	{
		public List<AuthType> AuthLists;
	}

	private class ButtonInfo
	{
		public string Text;

		public string ButtonImageName;

		public string ButtonText;

		public Color ButtonTextColor;

		public Goods Reward;
	}

	public GameObject Places;

	public GameObject AuthButtonTemplate;

	public override void OnShow(object param)
	{
		// Fixed table of text, sprite, label and first sign-in reward for the three supported
		// types; a requested type outside it makes the lookup below throw KeyNotFoundException.
		Dictionary<AuthType, MultiAuthDialog.ButtonInfo> dictionary = new Dictionary<AuthType, MultiAuthDialog.ButtonInfo>();
		dictionary.Add(AuthType.Facebook, new MultiAuthDialog.ButtonInfo
		{
			Text = Nls.Str("페이스북 친구들과 함께 게임을 즐기세요!"),
			ButtonImageName = "Linkage_Facebook",
			ButtonText = "Sign in with Facebook",
			ButtonTextColor = Color.white,
			Reward = GameRule.Data.FacebookFirstSignInBonus
		});
		dictionary.Add(AuthType.GameCenter, new MultiAuthDialog.ButtonInfo
		{
			Text = Nls.Str("GameCenter 계정을 연동해 소중한 게임기록을 지키세요!"),
			ButtonImageName = "Linkage_Gamecenter",
			ButtonText = "Sign in with GameCenter",
			ButtonTextColor = Color.white,
			Reward = GameRule.Data.GameCenterFirstSignInBonus
		});
		dictionary.Add(AuthType.GooglePlus, new MultiAuthDialog.ButtonInfo
		{
			Text = Nls.Str("Google 계정을 연동해 소중한 게임기록을 지키세요!"),
			ButtonImageName = "Linkage_GooglePlus",
			ButtonText = "Sign in with Google",
			ButtonTextColor = Color.white,
			Reward = GameRule.Data.GooglePlusFirstSignInBonus
		});
		Dictionary<AuthType, MultiAuthDialog.ButtonInfo> buttonInfos = dictionary;
		// Old buttons are cleared first so reopening the dialog does not stack a second set.
		this.Places.DestroyChildAll();
		MultiAuthDialog.Argument argument = (MultiAuthDialog.Argument)param;
		if (argument != null)
		{
			// Starts half the total span above zero and steps down 120 units, centering the
			// column: with three types the buttons sit at 120, 0 and -120.
			float positionY = (float)((argument.AuthLists.Count - 1) * 60);
			foreach (AuthType authType in argument.AuthLists)
			{
				GameObject buttonObject = NGUITools.AddChild(this.Places, this.AuthButtonTemplate);
				buttonObject.transform.SetLocalPositionY(positionY);
				positionY -= 120f;
				MultiAuthDialog.ButtonInfo buttonInfo = buttonInfos[authType];
				MultiAuthSlotAccessor accessor = buttonObject.GetComponent<MultiAuthSlotAccessor>();
				accessor.ProductSlot.IconFrame.gameObject.SetActive(true);
				accessor.Description.text = buttonInfo.Text;
				accessor.Button_Image.spriteName = buttonInfo.ButtonImageName;
				accessor.Button_Label.text = buttonInfo.ButtonText;
				accessor.Button_Label.color = buttonInfo.ButtonTextColor;
				accessor.ProductSlot.Goods = buttonInfo.Reward;
				// The auth type is stored on the button so the shared click handler can tell which
				// one was pressed.
				accessor.Button.BindOnClick(new UIEventListener.VoidDelegate(this.OnCheckAuthButtonClick), authType);
				buttonObject.SetActive(true);
			}
		}
	}

	private void OnCheckAuthButtonClick(GameObject sender)
	{
		AuthType authType = sender.GetBoundParameter<AuthType>();
		this.StartCoroutine(this.ProcessCheckAuth(authType));
	}

	private IEnumerator ProcessCheckAuth(AuthType authType)
	{
		// Waits for the check on a one-item sequence; the dialog hides only if that type is
		// authenticated afterwards, so a failed sign-in leaves it open.
		yield return base.StartCoroutine(MultiAuthProcessor.ProcessCheckAuth(this, authType.Yield<AuthType>(), null));
		if (G.SocialPlatformManager.IsAuthenticated(authType))
		{
			this.Hide(null);
		}
		yield break;
	}
}
