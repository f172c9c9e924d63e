/*
 * Shows a monster's balloon texts one at a time on a single shared timer, alternating a wait of
 * each pattern's Delay with a display lasting its Duration.
 */
using UnityEngine;
using GameCommon.Data;
using System.Linq;
using System.Collections.Generic;

public class BalloonTextActionBehaviour : MonsterActionBehaviour
{
    private readonly BalloonTextAction _desc;
    private readonly Vector3 _offset;
    private List<BalloonTextPattern> _texts;
    private ActiveTimer _timer;
    private BalloonTextPattern _showing;

    public BalloonTextActionBehaviour(GameMonster monster, BalloonTextAction desc) : base(monster)
    {
        _desc = desc;
        _offset = monster.Descriptor.BalloonOffset.ToVector2();
    }

    public override void OnExecute()
    {
        // The list is reversed so it works as a stack, with Last() as the first pattern. Patterns
        // must not be empty, because Last() is read here.
        _texts = _desc.Patterns.Reverse().ToList();
        _timer = new ActiveTimer(TimerUpdateType.FixedUpdate, _texts.Last().Delay);
        _showing = null;
    }

    public override void OnUpdate()
    {
        // Position updates continue while a text shows, and until the timer's elapsed time passes
        // its duration by 0.2 seconds.
        if (_showing != null || (_timer.ElapsedTime - _timer.DurationTime) < 0.2f) {
            Monster.Controller.OnBalloonUpdate(Transform, _offset);
        }
        if (!_texts.Any() && _showing == null) {
            return;
        }
        if (_timer.Active) {
            return;
        }

        // When the timer expires with nothing shown, the next text is popped and shown. When it
        // expires while a text shows, that text is hidden and the following pattern's delay
        // starts, if one remains.
        if (_showing == null) {
            _showing = _texts.Last();
            _texts.RemoveAt(_texts.Count - 1);

            _timer.Start(_showing.Duration);

            var translatedStr = Monster.Descriptor.TranslationTexts != null ? Monster.Descriptor.TranslationTexts.Str(_showing.Text) : _showing.Text;
            Monster.Controller.OnBalloonEnable(translatedStr, _showing.Type);
        } else {
            _showing = null;

            Monster.Controller.OnBalloonDisable();

            if (_texts.Any()) {
                _timer.Start(_texts.Last().Delay);
            }
        }
    }

    public override void OnStop()
    {
        Monster.Controller.OnBalloonDisable();
    }
}
