/*
 * Lets the player type a guild name, checks it locally, optionally asks the server whether it is
 * free, and closes the dialog with the chosen name. Start caps the input length and fills the help
 * label from the game rules. Both button handlers run CheckName first and stop at its first
 * failure, and each failure shows exactly one message box. After that, the check button starts a
 * server round trip, while the OK button asks a Yes/No question and passes the name to Hide as the
 * dialog result.
 */
using UnityEngine;
using GameCommon.Utility;

public class CreateGuildDialog : UiDialog
{
	public UIInput NameInput;
	public UILabel DescLabel;

	protected void Start()
	{
		// Typing is capped at the rule maximum, but the minimum length is only enforced later, by
		// CheckName.
		NameInput.characterLimit = GameCommon.Data.GameRule.Data.GuildNameMaxLength;
		DescLabel.text = Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.GuildNameMinLength) + "\n" + Core.Utility.Nls.Str("허용되는 특수 문자") + " " + GameCommon.Data.GameRule.Data.SpecialCharacters;
		NameInput.onValidate = Utility.OnValidateNameInput;
	}

	public void OnButtonCheckClick()
	{
		if (!CheckName())
		{
			return;
		}

		StartCoroutine(ProcessCheckCreateGuildName());
	}

	public void OnButtonOkClick()
	{
		if (!CheckName())
		{
			return;
		}

		// Every '[' in the name is followed by an empty [c][/c] pair, so "[ff0000]" becomes
		// "[[c][/c]ff0000]" and the user's text is not read as NGUI markup in the question. Hide
		// still receives the raw value.
		UiMessageBox.ShowQuestionBox(
			Core.Utility.Nls.Format("길드명 '{0}'으로 하시겠습니까?", NameInput.value.Replace("[", "[[c][/c]")),
			Core.Utility.Nls.Str("길드 창설"),
			UiMessageBox.QuestionType.YesNo,
			result =>
			{
				if (result == UiMessageBox.QuestionResult.Yes)
				{
					Hide(NameInput.value);
				}
			},
			null);
	}

	public bool CheckName()
	{
		if (NameInput.isClamped)
		{
			UiMessageBox.ShowMessageBox(
				Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.GuildNameMinLength), Core.Utility.Nls.Str("길드 창설"));
			return false;
		}

		// Empty and too-long results share the length message, and disallowed characters get their
		// own message. Any other non-Ok result falls back to the generic unusable-name message.
		var result = GameCommon.Utility.NameChecker.Check(NameInput.value, GameCommon.Data.GameRule.Data.GuildNameMinLength, GameCommon.Data.GameRule.Data.GuildNameMaxLength);
		if (result != GameCommon.Utility.NameChecker.Result.Ok)
		{
			if (result == GameCommon.Utility.NameChecker.Result.EmptyString || result == GameCommon.Utility.NameChecker.Result.ExceedLength)
			{
				UiMessageBox.ShowMessageBox(
					Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.GuildNameMinLength), Core.Utility.Nls.Str("길드 창설"));
				return false;
			}
			else if (result == GameCommon.Utility.NameChecker.Result.ContainsUnexpectedChar)
			{
				UiMessageBox.ShowMessageBox(
					Core.Utility.Nls.Str("길드명에 사용할 수 없는 문자가 포함되어 있습니다.") + "\n" + Core.Utility.Nls.Str("빈칸 또는 특수문자는 사용할 수 없습니다.") , Core.Utility.Nls.Str("길드 창설"));
				return false;
			}

			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 불가능한 길드명입니다."), Core.Utility.Nls.Str("길드 창설"));
			return false;
		}

		// The word-list check runs only after the structural check passes, and its rejection shows
		// the same generic message as unknown checker results.
		if (!GameCommon.Utility.WordChecker.IsValid(NameInput.value))
		{
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 불가능한 길드명입니다."), Core.Utility.Nls.Str("길드 창설"));
			return false;
		}

		return true;
	}

	public System.Collections.IEnumerator ProcessCheckCreateGuildName()
	{
		// With no communicator, the name is reported as available without asking the server. With
		// one, only a reply whose Code is 1 shows the message; a null reply or any other code
		// shows nothing here.
		if (G.Comm != null)
		{
			var call = new Communicator.Call(new GameCommon.Message.PqCheckCreateGuildName()
			{
				Name = NameInput.value,
			});

			yield return StartCoroutine(G.ChannelSend(call));

			var pr = call.Reply;
			if (pr != null && pr.Code == 1)
			{
				UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 가능한 길드명입니다!"), Core.Utility.Nls.Str("길드 창설"));
			}
		}
		else
		{
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 가능한 길드명입니다!"), Core.Utility.Nls.Str("길드 창설"));
		}
	}
}
