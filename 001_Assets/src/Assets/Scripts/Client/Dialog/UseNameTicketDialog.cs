/*
 * Lets the player rename themselves by spending a name ticket, which is identified by a post id.
 * OnShow stores that id and fills the input with the current name. Both the check and OK buttons
 * first run CheckName, which validates locally and shows one message box on the first failure.
 * Check asks the server whether the name can be used. OK asks for confirmation, then sends the
 * ticket request. On success it refreshes the player's own guild-member digest when in a guild and
 * reloads MainScene. The dialog hides once the request returns, including when the server refuses
 * it.
 */
using System;
using System.Collections;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Utility;

public class UseNameTicketDialog : UiDialog
{
    public UIInput NameInput;
    public UILabel DescLabel;
    /// <summary>
    /// Taken from Argument in OnShow and sent as PostId in PqUseNameTicket.
    /// </summary>
    private int _postId;

    public class Argument
    {
        public int PostId;
    }

    protected void Start()
    {
        // Built once from game rules: the minimum-length message, then the list of allowed special
        // characters.
        DescLabel.text = Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.",
            GameRule.Data.UserNameMinLength) + "\n" + Nls.Str("허용되는 특수 문자") + " " + GameRule.Data.SpecialCharacters;
    }

    public override void OnShow(object param)
    {
        var arg = (Argument) param;
        _postId = arg.PostId;

        // Prefilling with the current name means pressing OK without editing fails CheckName's
        // unchanged-name test.
        NameInput.characterLimit = GameRule.Data.UserNameMaxLength;
        NameInput.value = G.Uc.User.Name;
    }

    public void OnButtonCheckClick()
    {
        if (!CheckName())
            return;

        StartCoroutine(ProcessCheckUserName());
    }

    public void OnButtonOkClick()
    {
        if (!CheckName())
            return;

        // Each "[" gets an empty [c][/c] tag after it, so a typed name is not read as label markup
        // inside the question text.
        UiMessageBox.ShowQuestionBox(Nls.Format("닉네임 '{0}'으로 하시겠습니까?", NameInput.value.Replace("[", "[[c][/c]")),
            Nls.Str("닉네임 변경"), UiMessageBox.QuestionType.YesNo,
            result =>
            {
                if (result == UiMessageBox.QuestionResult.Yes)
                    StartCoroutine(ProcessUseNameTicket(NameInput.value));
            });
    }

    public void OnButtonCancelClick()
    {
        Hide();
    }

    /// <summary>
    /// Runs its tests in a fixed order and stops at the first failure, showing exactly one message
    /// box. It returns true only when all tests pass. Clamped input reports the same message as a
    /// length error. NameChecker results other than the length and character cases fall through to
    /// the generic unusable-name message. WordChecker runs last, and only on names NameChecker
    /// accepted.
    /// </summary>
    public bool CheckName()
    {
        if (NameInput.isClamped)
        {
            UiMessageBox.ShowMessageBox(
                Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.",
                    GameRule.Data.UserNameMinLength), Nls.Str("닉네임 변경"));
            return false;
        }
        if (NameInput.value == G.Uc.User.Name)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("새로운 이름을 입력해주세요."), Nls.Str("닉네임 변경"));
            return false;
        }
        NameChecker.Result result = NameChecker.Check(NameInput.value, GameRule.Data.UserNameMinLength, GameRule.Data.UserNameMaxLength);
        if (result != NameChecker.Result.Ok)
        {
            if (result == NameChecker.Result.UnderMinLength || result == NameChecker.Result.OverMaxLength)
            {
                UiMessageBox.ShowMessageBox(
                    Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.",
                        GameRule.Data.UserNameMinLength), Nls.Str("닉네임 변경"));
                return false;
            }
            if (result == NameChecker.Result.ExceptionCharacters)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("닉네임에는 숫자, 알파벳, 한글만 가능합니다.") + "\n" + Nls.Str("빈칸 또는 특수문자는 사용할 수 없습니다."),
                    Nls.Str("닉네임 변경"));
                return false;
            }
            UiMessageBox.ShowMessageBox(Nls.Str("사용 불가능한 닉네임입니다."), Nls.Str("닉네임 변경"));
            return false;
        }
        if (!WordChecker.IsValid(NameInput.value))
        {
            UiMessageBox.ShowMessageBox(Nls.Str("사용 불가능한 닉네임입니다."), Nls.Str("닉네임 변경"));
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// With no communicator it reports the name as available without asking anyone. Otherwise it
    /// waits for the PqCheckCreateUserName reply and shows success only for ResultCode.Ok. A null
    /// reply or any other code shows nothing from here.
    /// </summary>
    public IEnumerator ProcessCheckUserName()
    {
        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqCheckCreateUserName {Name = NameInput.value});
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
            var pr = call.Reply;
            if (pr != null)
            {
                if ((ResultCode)pr.Code == ResultCode.Ok)
                    UiMessageBox.ShowMessageBox(Nls.Str("사용 가능한 닉네임입니다!"), Nls.Str("닉네임 변경"));
            }
        }
        else
            UiMessageBox.ShowMessageBox(Nls.Str("사용 가능한 닉네임입니다!"), Nls.Str("닉네임 변경"));
    }

    /// <summary>
    /// When G.Comm is null no request is sent and the dialog just hides.
    /// </summary>
    public IEnumerator ProcessUseNameTicket(string name)
    {
        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqUseNameTicket {NewName = name, PostId = _postId});
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
            if ((ResultCode)call.Reply.Code == ResultCode.Ok)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("닉네임이 변경되었습니다."), Nls.Str("닉네임 변경"));

                // Waits for the digest of the player's own uid to be ensured as MyGuildMember
                // before the scene reload starts.
                if (G.Guild != null)
                    yield return StartCoroutine(G.UserDigestCache.Ensure(EnumerableExtensions.Yield(G.Uid),
                        UserDigestCache.DataType.MyGuildMember, true));

                UnityEngine.Application.LoadLevel("MainScene");
            }
        }
        Hide();
    }
}
