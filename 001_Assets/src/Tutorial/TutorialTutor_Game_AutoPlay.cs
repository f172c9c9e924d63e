/*
 * Shows the auto-play guide during an in-game tutorial. It pauses the game and explains the
 * auto-battle button under a black veil. It then spotlights that button and waits for OK. When a
 * communicator exists, it reports AutoPlaySkillGuide progress, shows a closing message and
 * restarts the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using TutorialGame = TutorialTutor_Game;

using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using TemplateTable;
using Core.Utility;

public class TutorialTutor_Game_AutoPlay : TutorialTutor_Game_Base
{
    private TutorialGame _tutorGame;

    public override IEnumerator StartTutorial(TutorialGame tutorGame)
    {
        _tutorGame = tutorGame;
        _logger.Info("StartSequence: GuideAutoPlay");
        yield return StartCoroutine(GuideAutoPlay());
    }

    IEnumerator GuideAutoPlay()
    {
        _tutorGame.Toolkit.HideVeil();
        // This wait uses scaled time, while the 1.5-second pause below uses unscaled time.
        yield return new WaitForSeconds(2.0f); // 애니메이션 끝나길 기다림

        // StopGame is started but not awaited, so the black veil and message start in the same
        // frame.
        StartCoroutine(_tutorGame.StopGame());
        yield return StartCoroutine(_tutorGame.Toolkit.StartVeilBlack());
        yield return StartCoroutine(_tutorGame.Toolkit.StartMessage(new Vector2(0f, 0f),
            Nls.Str("아참,") + " "
            + Nls.Str("돌격전차에는 [+tk]자동전투[-] 기능이 있습니다.") + "\n"
            + Nls.Str("조준과 회피를 자동으로 해줘요!"),
            false));
        yield return StartCoroutine(_tutorGame.Toolkit.StartVeil(_tutorGame.AutoPlayButton,
            global::TutorialVeil.HoleType.Rect, 1f, global::TutorialIndicator.Type.Upper));

        _tutorGame.Toolkit.ShowIndicator(_tutorGame.AutoPlayButton, global::TutorialIndicator.Type.Focus);

        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(1.5f));

        // The message's OK button is turned on only after the 1.5-second pause, which keeps the
        // spotlight on screen before it can be dismissed.
        var button = _tutorGame.Toolkit.Message.Button.gameObject;
        button.SetActive(true);

        yield return StartCoroutine(_tutorGame.Toolkit.WaitForOkButtonClick());

        // Progress is sent only when G.Comm exists; otherwise the guide still runs but nothing is
        // reported.
        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.AutoPlaySkillGuide));
        }

        yield return StartCoroutine(_tutorGame.Toolkit.StartVeilBlack());
        yield return StartCoroutine(_tutorGame.Toolkit.StartMessage(new Vector2(0f, 0f),
            Nls.Str("하지만 스킬은 자동이 아니니까 스킬 사용에 집중해주시구요.") + "\n"
            + Nls.Str("그럼 돌격! 돌격!"),
            true));

        _tutorGame.StartGame();
        _tutorGame.Toolkit.SplashCompliment();
    }
}
