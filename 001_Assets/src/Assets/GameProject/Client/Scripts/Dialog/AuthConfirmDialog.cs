/*
 * Shows a confirmation dialog for an account of the given AuthType, comparing the current player
 * with the account's other player when ChangeUid is nonzero. OnShow sets the description text at
 * once, then starts a coroutine that waits until digests for both uids are cached before filling
 * names, character slots, button label and warning. Yes closes with CreateNewGuest and No with
 * KeepCurrent, so the caller reads the choice from the Hide result.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;

public class AuthConfirmDialog : UiDialog
{
    public class Argument
    {
        public AuthType AuthType;
        public int BeforeUid;
        public int ChangeUid;
    }

    public enum Result { CreateNewGuest = 1, KeepCurrent = 2 }

    public AuthConfirmDialogAccessor Accessor;

    public override void OnShow(object param)
    {
        Argument arg = (Argument) param;

        // Any AuthType other than Google or GameCenter is shown as "Facebook".
        var name = arg.AuthType == AuthType.Google ? "Google" : arg.AuthType == AuthType.GameCenter ? "GameCenter" : "Facebook";

        // A nonzero ChangeUid selects the two-line text about an existing play record; zero
        // selects the single-line text.
        Accessor.DescLabel.text = arg.ChangeUid != 0
            ? Nls.Format("현재 연결한 {0} 계정에 다른 플레이 기록이 있습니다.", name) + "\n" + Nls.Str("해당 플레이 기록을 불러 오시겠습니까 ?")
            : Nls.Format("현재 연결한 {0} 계정으로 새로 시작하시겠습니까?", name);

        StartCoroutine(ProcessSetAuthInfo(arg.BeforeUid, arg.ChangeUid));
    }

    private IEnumerator ProcessSetAuthInfo(int beforeUid, int changeUid)
    {
        yield return StartCoroutine(G.UserDigestCache.Ensure(new[] {beforeUid, changeUid}, UserDigestCache.DataType.Others, false));

        UserDigestData beforeUser = G.UserDigestCache.Get(beforeUid);
        Accessor.Current_NameLabel.text = beforeUser.Name;
        Accessor.Current_CharacterSlot.Set(beforeUser.MainItem, 0);

        if (changeUid != 0)
        {
            // With two players shown, the panels sit side by side at -195 and 195; the else branch
            // centers the current player at 0 and hides the other panel.
            Utility.SetLocalPositionX(Accessor.Current.transform, -195);
            Utility.SetLocalPositionX(Accessor.Change.transform, 195);
            Accessor.Change.SetActive(true);

            UserDigestData changeUser = G.UserDigestCache.Get(changeUid);
            Accessor.Change_NameLabel.text = changeUser.Name;
            Accessor.Change_CharacterSlot.Set(changeUser.MainItem, 0);

            Accessor.YesButton_Label.text = Nls.Str("기록 불러오기");
            Accessor.WarningLabel.text = Nls.Str("(주의! 게임 기록을 불러올 경우 현재 플레이 기록은 삭제됩니다.)");
        }
        else
        {
            Utility.SetLocalPositionX(Accessor.Current.transform, 0);
            Accessor.Change.SetActive(false);

            Accessor.YesButton_Label.text = Nls.Str("새로 시작하기");
            Accessor.WarningLabel.text = Nls.Str("(주의! 게임을 새로 시작할 경우 현재 플레이 기록은 삭제됩니다.)");
        }
    }

    public void OnYesButtonClick()
    {
        Hide(Result.CreateNewGuest);
    }

    public void OnNoButtonClick()
    {
        Hide(Result.KeepCurrent);
    }
}
