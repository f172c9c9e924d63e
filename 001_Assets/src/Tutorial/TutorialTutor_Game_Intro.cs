/*
 * Plays the three-wave intro battle tutorial. It waits for open modals to close, fades the screen
 * in and hides skill and menu buttons. Waves one to three then run in order, each next wave
 * starting after WaitWaveChanged reports that wave number. Between pauses it teaches touch
 * movement and then two skills, revealed one at a time. It ends in slow motion with an 8-second
 * fade-out that sets TutorialSequenceId.Start and loads "CreateScene", started either after wave
 * three's timer or by the stage-clear callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Holoville.HOTween;
using Holoville.HOTween.Core;

using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using TemplateTable;

using Core.Utility;
using TutorialGame = TutorialTutor_Game;

public class TutorialTutor_Game_Intro : TutorialTutor_Game_Base
{
    private TutorialGame _tutorGame;

    public override IEnumerator StartTutorial(TutorialGame tutorGame)
    {
        while (G.UiManager.GetModalCount() > 0)
        {
            yield return null;
        }

        _tutorGame = tutorGame;

        _tutorGame.AllFade.alpha = 1f;
        // Starts fully opaque and tweens AllFade alpha to 0 over 0.2 seconds.
        TweenUtility.TweenTo(_tutorGame.AllFade, "alpha", 0f,
            0.2f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, null);

        foreach (var go in _tutorGame.SkillButtons)
            go.SetActive(false);

        foreach (var go in _tutorGame.MenuButtons)
            go.SetActive(false);

        // Wave methods return once their scripted steps are done; the wave-number waits keep each
        // script from starting before the game reaches that wave.
        yield return StartCoroutine(IntroWave_01());
        yield return StartCoroutine(_tutorGame.WaitWaveChanged(2));
        yield return StartCoroutine(IntroWave_02());
        yield return StartCoroutine(_tutorGame.WaitWaveChanged(3));
        yield return StartCoroutine(IntroWave_03());

        _tutorGame.WaveCount.SetActive(false);
        _tutorGame.WaveMonsterCount.SetActive(false);
        _tutorGame.HpIndicator.SetActive(false);
    }

    /// <summary>
    /// Hooks the stage-clear callback so clearing the intro stage also triggers the fade-out and
    /// scene switch.
    /// </summary>
    protected override void SetGameControllListener(TutorialGameControlListner listener)
    {
        listener.IntroStageClearCallback = OnIntroStageClear;
    }

    IEnumerator IntroWave_01()
    {
        StartCoroutine(_tutorGame.StopGame());

        var splashInfo = _tutorGame.GetTutorialAnchor("GameStartSplashInfo");
        splashInfo.gameObject.SetActive(false);
        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99001));

        yield return StartCoroutine(_tutorGame.Toolkit.StartMessage(new Vector2(0f, 0f),
            Nls.Str("[+tk]터치[-]를 해서 [+tk]이동[-]해 보세요"), false));
        // The clickable hole spans x -640 to 640 and y -360 to -180, and the hand path at y -270
        // lies inside it.
        yield return StartCoroutine(_tutorGame.Toolkit.StartVeil(new Rect(-640f, -360f, 1280f, 180f),
            TutorialVeil.HoleType.RectClickable, TutorialIndicator.Type.Upper));

        _tutorGame.TutorialHand.Show(new Vector2(-350, -270));

        // Loops(-1) repeats the left-right hand swipe without end, and the unscaled update keeps
        // it moving while the game is stopped; it must be killed by hand below.
        var sequence = new Holoville.HOTween.Sequence(new SequenceParms().Loops(-1).UpdateType(UpdateType.TimeScaleIndependentUpdate));
        sequence.Append(TweenUtility.TweenTo(_tutorGame.TutorialHand.transform, "localPosition", new Vector3(350f, -270f),
            1.0f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo, false, false, false, false, null, null));
        sequence.Append(TweenUtility.TweenTo(_tutorGame.TutorialHand.transform, "localPosition", new Vector3(-350f, -270f),
            1.0f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo, false, false, false, false, null, null));
        sequence.Play();

        bool touchPressed = false;
        Vector2 touchPosition = Vector2.zero;
        _tutorGame.TouchArea.SetActive(true);
        UIEventListener.Get(_tutorGame.TouchArea).onPress += (go, isPressed) =>
        {
            if (isPressed)
            {
                // Disabling the collider on the first press means the flag, position and StartGame
                // are set from a single touch.
                _tutorGame.TouchArea.GetComponent<Collider>().enabled = false;
                _tutorGame.StartGame();
                touchPressed = true;
                touchPosition = UICamera.lastTouchPosition;
            }
        };

        while (touchPressed == false)
            yield return null;

        // The recorded touch position is passed on to the party, so the touch that ended the wait
        // also moves the party.
        _tutorGame.GameController.Party.Press(touchPosition);
        _tutorGame.Toolkit.Message.gameObject.SetActive(false);
        _tutorGame.Toolkit.HideVeil();
        _tutorGame.Toolkit.SplashCompliment();

        // 이동하는 촉손을 다 같이 볼 시간을 충분히 줌.
        yield return new WaitForSeconds(8.0f);

        // Kills the looping swipe and restores the collider before hiding TouchArea, so the area
        // can take input again if reactivated.
        sequence.Kill();

        _tutorGame.TouchArea.GetComponent<Collider>().enabled = true;
        _tutorGame.TouchArea.SetActive(false);
        _tutorGame.TutorialHand.Hide();

        StartCoroutine(_tutorGame.StopGame());
        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99002));
        _tutorGame.StartGame();
        yield return StartCoroutine(_tutorGame.DropBuffItem("PowerUpDrop"));
    }

    IEnumerator IntroWave_02()
    {
        yield return StartCoroutine(_tutorGame.StartGameForWait(12f));

        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99003));
        yield return StartCoroutine(_tutorGame.Toolkit.StartMessage(new Vector2(50f, -150f),
            Nls.Str("[+tk]공격 스킬[-]을 사용하면 강력한 공격을 할 수 있어요.") + "\n" + Nls.Str("어서 스킬 버튼을 눌러봐요!"), false));

        // Skill 0 is revealed, marked by the hand and given a clickable circular hole; play
        // resumes only after WaitForSkillUse returns.
        _tutorGame.SkillButtons[0].SetActive(true);
        _tutorGame.TutorialHand.Show(_tutorGame.Toolkit.GetWidgetCenter(_tutorGame.SkillButtons[0]));
        yield return StartCoroutine(_tutorGame.Toolkit.StartVeil(_tutorGame.SkillButtons[0],
            TutorialVeil.HoleType.CircleClickable, 1.5f, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorGame.WaitForSkillUse());
        _tutorGame.TutorialHand.Hide();
        _tutorGame.StartGame();
        yield return new WaitForSeconds(5f);

        StartCoroutine(_tutorGame.StopGame());
        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99004));

        yield return StartCoroutine(_tutorGame.StartGameForWait(6f));

        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99005));
        yield return StartCoroutine(_tutorGame.Toolkit.StartMessage(new Vector2(0f, 150f),
            Nls.Str("[+tk]제어 스킬[-]로 적을 모아서 처리해봐요!"), false));
        // The same reveal-and-wait pattern is repeated for skill 1.
        _tutorGame.SkillButtons[1].SetActive(true);
        _tutorGame.TutorialHand.Show(_tutorGame.Toolkit.GetWidgetCenter(_tutorGame.SkillButtons[1]));
        yield return StartCoroutine(_tutorGame.Toolkit.StartVeil(_tutorGame.SkillButtons[1],
            TutorialVeil.HoleType.CircleClickable, 1.5f, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorGame.WaitForSkillUse());
        _tutorGame.TutorialHand.Hide();

        yield return StartCoroutine(_tutorGame.StartGameForWait(3f));

        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99006));
        _tutorGame.StartGame();
    }

    IEnumerator IntroWave_03()
    {
        // Scaled-time wait for the third wave, with no wave or enemy check.
        yield return new WaitForSeconds(30f);

        StartCoroutine(_tutorGame.StopGame());
        yield return StartCoroutine(_tutorGame.Toolkit.ProcessShowTalkBox(99007));
        _tutorGame.StartGame();

        // Time runs at 0.4 during the 8-second fade; the callback stores the Start sequence id
        // before loading "CreateScene" and then resets timeScale to 1.
        Time.timeScale = 0.4f;
        TweenDelegate.TweenCallback slow_out = delegate()
        {
            G.MainContext.TutorialSequenceId = TutorialSequenceId.Start;
            Application.LoadLevel("CreateScene");
            Time.timeScale = 1f;
        };

        TweenUtility.TweenTo(_tutorGame.AllFade, "alpha", 1f,
            8f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, slow_out);
    }
    
    /// <summary>
    /// Same slow-motion fade and scene switch as the end of IntroWave_03, started by the
    /// stage-clear callback instead of a timer.
    /// </summary>
    private void OnIntroStageClear()
    {
        Time.timeScale = 0.4f;
        TweenDelegate.TweenCallback slow_out = delegate()
        {
            G.MainContext.TutorialSequenceId = TutorialSequenceId.Start;
            Application.LoadLevel("CreateScene");
            Time.timeScale = 1f;
        };

        TweenUtility.TweenTo(_tutorGame.AllFade, "alpha", 1f,
            8f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true, null, slow_out);
    }
}
