/*
 * A developer start menu: it shows the build version and revision number, and its buttons open the
 * offline game dialog, prepare offline mode and load the main scene, load the test scene, or
 * confirm a forced crash.
 */
using GameCommon;
using UnityEngine;

public class StartDevPanel : UiDialog
{
    public UILabel VersionLabel;

	public override void OnShow(object param)
	{
        VersionLabel.text = string.Format("{0} R:{1}", CommonConst.VersionString, Version.RevisionNumber);
    }

	public void OnOfflineGameButtonClick()
	{
		G.UiManager.ShowModalRoot<OfflineGameDialog>(null, UiManager.ShowModalOption.BlackCurtain | UiManager.ShowModalOption.ClickCurtainToClose);
	}

	public void OnOfflineLobbyButtonClick()
	{
        OfflineHelper.Init();
		Application.LoadLevel("MainScene");
	}
    public void OnDevProfileButtonClick()
    {
        Application.LoadLevel("DevTestScene");
    }

    public void OnDevCrashButtonClick()
    {
        UiMessageBox.ShowQuestionBox("프로그램을 크래시 할까요?", "강제 크래시", UiMessageBox.QuestionType.YesNo, result =>
        {
            // Only a Yes answer forces the crash; any other answer just closes the box.
            if (result == UiMessageBox.QuestionResult.Yes)
            {
                SystemUtility.ForceCrash();
            }
        }, null);
    }
}
