/*
 * Collects a character nickname using the same flow as guild creation: check locally, optionally
 * query the server, then confirm and close. Start caps the length, may prefill the field, and
 * writes the help text, and CheckName gates both the check and OK buttons. The dialog result is
 * the confirmed name from OK or null from Cancel, so the caller can tell the two apart.
 */
using UnityEngine;
using GameCommon.Utility;

public class CreateNameDialog : UiDialog
{
	public UIInput NameInput;
	public UILabel DescLabel;

	protected void Start()
	{
		NameInput.characterLimit = GameCommon.Data.GameRule.Data.UserNameMaxLength;
		// The account's auth name is prefilled only on builds that are not the public target, not
		// "Beta" and not any target starting with "Alpha". For example, target "Alpha2" leaves the
		// field empty.
		if (!BuildSetting.IsPublicTarget && BuildSetting.Target != "Beta" && !BuildSetting.Target.StartsWith("Alpha"))
		{
			NameInput.value = G.AuthName;
		}
		DescLabel.text = Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.UserNameMinLength) + "\n" + Core.Utility.Nls.Str("허용되는 특수 문자") + " " + GameCommon.Data.GameRule.Data.SpecialCharacters;
		NameInput.onValidate = Utility.OnValidateNameInput;
	}

	public void OnButtonCheckClick()
	{
		if (!CheckName())
		{
			return;
		}

		StartCoroutine(ProcessCheckCreateUserName());
	}

	public void OnButtonOkClick()
	{
		if (!CheckName())
		{
			return;
		}

		// Each '[' gets an empty [c][/c] pair after it so the typed name shows as literal text in
		// the question, not as NGUI markup. The unescaped value is what Hide returns.
		UiMessageBox.ShowQuestionBox(
			Core.Utility.Nls.Format("닉네임 '{0}'으로 하시겠습니까?", NameInput.value.Replace("[", "[[c][/c]")),
			Core.Utility.Nls.Str("캐릭터 생성"),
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

	public void OnButtonCancelClick()
	{
		// Null is the cancel result, distinct from the name string that a confirmed OK passes.
		Hide(null);
	}

	public bool CheckName()
	{
		// This is checked before NameChecker, so a clamped input reports the length message even
		// if its text would otherwise pass.
		if (NameInput.isClamped)
		{
			UiMessageBox.ShowMessageBox(
				Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.UserNameMinLength), Core.Utility.Nls.Str("캐릭터 생성"));
			return false;
		}

		// Empty and too-long results map to the length message, and disallowed characters to their
		// own message. Every other non-Ok result gets the generic unusable-nickname message.
		var result = GameCommon.Utility.NameChecker.Check(NameInput.value, GameCommon.Data.GameRule.Data.UserNameMinLength, GameCommon.Data.GameRule.Data.UserNameMaxLength);
		if (result != GameCommon.Utility.NameChecker.Result.Ok)
		{
			if (result == GameCommon.Utility.NameChecker.Result.EmptyString || result == GameCommon.Utility.NameChecker.Result.ExceedLength)
			{
				UiMessageBox.ShowMessageBox(
					Core.Utility.Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameCommon.Data.GameRule.Data.UserNameMinLength), Core.Utility.Nls.Str("캐릭터 생성"));
				return false;
			}
			else if (result == GameCommon.Utility.NameChecker.Result.ContainsUnexpectedChar)
			{
				UiMessageBox.ShowMessageBox(
					Core.Utility.Nls.Str("닉네임에 사용할 수 없는 문자가 포함되어 있습니다.") + "\n" + Core.Utility.Nls.Str("빈칸 또는 특수문자는 사용할 수 없습니다.") , Core.Utility.Nls.Str("캐릭터 생성"));
				return false;
			}

			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 불가능한 닉네임입니다."), Core.Utility.Nls.Str("캐릭터 생성"));
			return false;
		}

		if (!GameCommon.Utility.WordChecker.IsValid(NameInput.value))
		{
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 불가능한 닉네임입니다."), Core.Utility.Nls.Str("캐릭터 생성"));
			return false;
		}

		return true;
	}

	public System.Collections.IEnumerator ProcessCheckCreateUserName()
	{
		// With no communicator, the name is reported as available without a server query.
		// Otherwise, only a reply with Code 1 produces feedback; a null reply or another code
		// shows nothing here.
		if (G.Comm != null)
		{
			var call = new Communicator.Call(new GameCommon.Message.PqCheckCreateUserName()
				{
					Name = NameInput.value,
				});

			yield return StartCoroutine(G.ChannelSend(call));

			var pr = call.Reply;
			if (pr != null && pr.Code == 1)
			{
				UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 가능한 닉네임입니다!"), Core.Utility.Nls.Str("캐릭터 생성"));
			}
		}
		else
		{
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용 가능한 닉네임입니다!"), Core.Utility.Nls.Str("캐릭터 생성"));
		}
	}
}
