/*
 * Runs the team step of the tutorial: it waits three seconds for the reward effect, waits for the
 * black screen through the shared tutor object, then shows a three-line localized message, hides
 * it, adds the last item to the team, and reports team progress only when G.Comm is not null.
 */
using System.Collections;
using UnityEngine;

public class TutorialTutor_Main_Team : TutorialTutor_Main_Base
{
    private TutorialTutor_Main _tutorMain;

    public override IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        // Stored for Sequence_Team, so StartTutorial must set it before the sequence runs.
        _tutorMain = tutorMain;

        // 리워드 연출이 끝나는 걸 대기
        yield return new WaitForSeconds(3.0f);

        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        _logger.Info("StartSequence: Sequence_Team");
        yield return StartCoroutine(Sequence_Team());
    }

    private IEnumerator Sequence_Team()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(0, 0),
            Core.Utility.Nls.Str("실력이 대단한걸요!") +
            "\n" +
            Core.Utility.Nls.Str("[+tk]쓸만한 캐릭터[-]를 얻었군요.") +
            "\n" +
            Core.Utility.Nls.Str("이 녀석도 팀에 넣어주죠!"),
            true));

        _tutorMain.Toolkit.HideMessage();

        yield return StartCoroutine(_tutorMain.AddLastItemToTeam(null));

        // 팀 업데이트 연출
        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(GameCommon.Model.UserTutorial.Team));
        }
    }
}
