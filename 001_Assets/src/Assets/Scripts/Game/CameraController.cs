/*
 * Shakes the game and UI cameras sideways by tweening one shared float and adding its change to
 * each camera on every update. Awake builds three hit shakes of increasing strength and a looping
 * boss-death sequence. Each is completed right away so it starts idle, then restarted on demand. A
 * running boss-death shake blocks hit shakes, and a weaker hit shake cannot interrupt a stronger
 * one.
 */
using UnityEngine;
using System.Linq;
using Holoville.HOTween;

public class CameraController : MonoBehaviour
{
    private const int MaxHitLevel = 3;

    public Camera[] Cameras;
    public Camera[] UiCameras;

    private readonly TweenUpdateObject<float> _tweenObject = new TweenUpdateObject<float>();
    private readonly IHOTweenComponent[] _hitShakeTweeners = new IHOTweenComponent[MaxHitLevel];
    private IHOTweenComponent _bossDeathTweener;

    private void Awake()
    {
        for (var i = 0; i < _hitShakeTweeners.Length; i++)
        {
            // Shake strengths are 1, 2 and 3 for indices 0 to 2.
            var t = 1f * (i + 1);
            _hitShakeTweeners[i] = HOTween.Shake(_tweenObject, 0.5f, new TweenParms()
                .AutoKill(false)
                .Prop("Value", t, true)
                .OnUpdate(UpdateTweenObject),
                0.1f, 0.12f
                );
            // Completing the shake at once leaves isComplete true, which PlayHitShake treats as
            // idle.
            _hitShakeTweeners[i].Complete();
        }

        // One loop is 0.03 + 0.06 + 0.03 = 0.12 s, so the loop count fills BossLootingTime. For
        // example, 1.5 s gives 12 loops.
        var loop = Mathf.FloorToInt(G.GameSettings.BossLootingTime/0.12f);
        var seq = new Sequence(new SequenceParms().AutoKill(false)
            .Loops(loop)
            .OnUpdate(UpdateTweenObject));
        seq.Append(_tweenObject.TweenTo("Value", 1f, 0.03f, false, 0f, 1, LoopType.Restart, false, EaseType.EaseOutSine));
        seq.Append(_tweenObject.TweenTo("Value", -1f, 0.06f, false, 0f, 1, LoopType.Restart, false, EaseType.EaseOutSine));
        seq.Append(_tweenObject.TweenTo("Value", 0, 0.03f, false, 0f, 1, LoopType.Restart, false, EaseType.EaseOutSine));
        seq.Complete();
        _bossDeathTweener = seq;
    }

    public void PlayHitShake(int index)
    {
        if (!_bossDeathTweener.isComplete)
            return;

        // The call is ignored while any stronger, higher-index shake is still running; an equal or
        // weaker running shake is completed and replaced.
        if (_hitShakeTweeners.Where((t, i) => i > index && !t.isComplete).Any())
            return;

        foreach(var shakeTweener in _hitShakeTweeners.Where(shakeTweener => !shakeTweener.isComplete))
        {
            shakeTweener.Complete();
        }
        _hitShakeTweeners[index].Restart();
    }

    public void PlayBossDeathShake()
    {
        foreach (var shakeTweener in _hitShakeTweeners.Where(shakeTweener => !shakeTweener.isComplete))
        {
            shakeTweener.Complete();
        }
        _bossDeathTweener.Restart();
    }

    private void UpdateTweenObject()
    {
        // Only the change since the last update is added, so the shake shifts the cameras rather
        // than setting their positions.
        float delta = _tweenObject.Value - _tweenObject.PrevValue;
        _tweenObject.PrevValue = _tweenObject.Value;

        // Update camera
        foreach (Transform tf in Cameras.Select(cam => cam.transform))
        {
            tf.position += tf.right * delta;
        }

        // Update ui camera
        float uiDelta = delta / 130 * G.UiManager.Width;
        foreach (Transform tf in UiCameras.Select(uiCamera => uiCamera.transform))
        {
            tf.position += tf.right * uiDelta;
        }
    }
}
