/*
 * Plays visual feedback on a character's Spine body: a walk loop, an attack slide, a hit flash
 * with scale shake, a death fling with spin and fade, and a temporary buff enlargement. Create
 * attaches the component and sets its fields, so instances are expected to come from it. Every
 * effect that scales the body kills and replaces the shared _bodyScaleTweener first, and color and
 * alpha tweens also cancel their predecessors. ResetAnimation kills every tween on the body, the
 * billboard and the private tween id, then restores all transforms.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[AddComponentMenu("Scripts/Game/CharacterAnimator")]
public class CharacterAnimator : MonoBehaviour
{
    private Transform _body;
    private Transform _shadow;
    private FastSpine _spine;
    private CameraFacingBillboard _billboard;
    private float _defaultBodyScale = 1f;
    private float _defaultShadowScale = 1f;
    private int _tweenId;

    private readonly ActiveTimer _playBuffTimer = new ActiveTimer(TimerUpdateType.Update);
    private IHOTweenComponent _bodyScaleTweener;
    private IHOTweenComponent _spineColorTweener;
    private IHOTweenComponent _spineAlphaTweener;

    public static void Create(GameObject owner, Transform body, Transform shadow)
    {
        CharacterAnimator anim = owner.AddComponent<CharacterAnimator>();
        anim._body = body.transform;
        // Default scales are fixed here: 0.12 for the body and 0.5 for the shadow. Every scale
        // effect multiplies from these values.
        anim._defaultBodyScale = 0.12f;
        anim._shadow = shadow;
        anim._defaultShadowScale = 0.5f;
        anim._spine = body.GetComponent<FastSpine>();
        anim._billboard = body.GetComponent<CameraFacingBillboard>();
        // The death tweens are tagged with this id, so ResetAnimation can kill them with
        // HOTween.Kill.
        anim._tweenId = TweenUtility.GenerateTweenId();
    }

    public void OnInit()
    {
        ResetAnimation();
        PlayWalk();
    }

    private void PlayAnimation(string animationName, bool loop)
    {
        _spine.PlayAnimation(animationName, loop);
    }

    public void PlayWalk()
    {
        PlayAnimation("Move", true);
    }

    public void PlayAttack()
    {
        SetColor(Color.clear);
        // The billboard starts 5 units along Z and slides back to zero over 0.5 s.
        _billboard.PositionOffset = new Vector3(0f, 0f, 5f);
        _billboard.TweenTo("PositionOffset", Vector3.zero, 0.5f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear);
    }

    public void PlayHit()
    {
        var c = Color.red;
        SetColor(c);
        // The body flashes red, then fades to transparent red over 0.5 s.
        c.a = 0f;
        SetColorTransition(c, 0.5f);

        if (_bodyScaleTweener != null)
        {
            _bodyScaleTweener.Kill();
            _bodyScaleTweener = null;
        }
        // Scale is reset before the shake so repeated hits don't start from an already shaken
        // scale.
        _body.localScale = Vector3.one * _defaultBodyScale;
        _bodyScaleTweener = HOTween.Shake(_body, 0.2f, "localScale",
            new Vector3(2f, 2f, 2f) * _defaultBodyScale, 0.1f, 0.12f);
       }

    public void PlayDie()
    {
        ResetAnimation();
        
        // One coin flip sets both the sideways direction and the spin sign, which always turn
        // opposite ways.
        var dirRandom = Random.value > 0.5f;
        var xSpeed = Random.Range(20f, 50f);
        var ySpeed = Random.Range(30f, 35f);
        var tf = _body.parent;

        var xSpeedObj = new TweenUpdateObject<float>();
        var ySpeedObj = new TweenUpdateObject<float>();
        // The x and y values act as offsets; only their per-update differences are added to the
        // parent's position. For example, x tweened from 0 to 30 moves the body 30 units sideways
        // over 2 s.
        HOTween.To(xSpeedObj, 2f, new TweenParms().IntId(_tweenId).Ease(EaseType.EaseOutQuad).Prop("Value", (dirRandom ? xSpeed : -xSpeed)));
        // The sequence lasts 0.4 + 1.6 = 2 s, the same as the x tween. Its OnUpdate applies both x
        // and y changes.
        var seq = new Sequence(new SequenceParms().IntId(_tweenId).AutoKill(true).OnUpdate(() =>
        {
            var delta = new Vector3(xSpeedObj.Value - xSpeedObj.PrevValue, ySpeedObj.Value - ySpeedObj.PrevValue);
            xSpeedObj.PrevValue = xSpeedObj.Value;
            ySpeedObj.PrevValue = ySpeedObj.Value;

            tf.position += delta;
        }));
        seq.Append(ySpeedObj.TweenTo("Value", ySpeed, 0.4f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCirc));
        // The body rises by ySpeed, then falls to 30 below its start.
        seq.Append(ySpeedObj.TweenTo("Value", -30f, 1.6f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInOutQuad));
        seq.Play();

        var angleObj = new TweenObject<float>();
        // The body spins 540 degrees plus or minus 45 over 2 s.
        HOTween.To(angleObj, 2f, new TweenParms().IntId(_tweenId).Ease(EaseType.Linear).Prop("Value", ((540f + Random.Range(-45f, 45f))
             * (dirRandom ? -1f : 1f))).OnUpdate(() =>
        {
            _billboard.RotationOffset = Quaternion.Euler(0f, 0f, angleObj.Value);
        }));

        // The alpha fade starts after 1.5 s and lasts 1.5 s.
        SetAlphaTransition(0f, 1.5f, 1.5f);

        var size = _spine.GetBounds();
        var billboardCenter = size.center;
        if (_bodyScaleTweener != null)
        {
            _bodyScaleTweener.Kill();
            _bodyScaleTweener = null;
        }
        _body.localScale = Vector3.one * _defaultBodyScale;
        _bodyScaleTweener = _body.TweenTo("localScale", Vector3.one * 1.3f * _defaultBodyScale, 0.8f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutQuint,
            false, false, false, false,
            () =>
            {
                // The pivot is the Spine bounds center scaled by the current body scale, so the
                // spin stays centered as the body grows to 1.3x.
                _billboard.RotationPivot = new Vector3(_body.localScale.x * billboardCenter.x, _body.localScale.y * billboardCenter.y, _body.localScale.z*billboardCenter.z);
            });
    }

    public void PlayBuff(float duration)
    {
        StartCoroutine(PlayBuffInternal(duration));
    }

    private IEnumerator PlayBuffInternal(float duration)
    {
        // If a buff is already running, its timer restarts with the new duration and the grow
        // tween is not replayed.
        if (_playBuffTimer.Active)
        {
            _playBuffTimer.Start(duration);
            yield break;
        }

        _playBuffTimer.Start(duration);

        if (_bodyScaleTweener != null)
        {
            _bodyScaleTweener.Kill();
            _bodyScaleTweener = null;
        }
        _body.localScale = Vector3.one * _defaultBodyScale;
        _bodyScaleTweener = _body.TweenTo("localScale", Vector3.one * _defaultBodyScale * 1.5f, 0.2f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo);
        _bodyScaleTweener.Play();

        // The coroutine checks once per frame, matching the timer's Update mode.
        while (_playBuffTimer.Active)
        {
            yield return null;
        }

        if (_bodyScaleTweener != null)
        {
            _bodyScaleTweener.Kill();
            _bodyScaleTweener = null;
        }
        // Once the buff ends, the body shrinks back to its default scale over 0.2 s.
        _bodyScaleTweener = _body.TweenTo("localScale", Vector3.one * _defaultBodyScale, 0.2f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInExpo);
        _bodyScaleTweener.Play();
    }

    public void ResetAnimation()
    {
        SetColor(Color.clear);

        //알파 초기화
        if (_spineAlphaTweener != null)
        {
            _spineAlphaTweener.Kill();
        }
        // Alpha is set back to fully opaque after any fade tween is killed.
        _spine.Alpha = 1f;

        //트윈 전부 정지
        var tweens = HOTween.GetTweenersByTarget(_body, false);
        foreach (Holoville.HOTween.Tweener tween in tweens)
            tween.Kill();
        var billboardTweens = HOTween.GetTweenersByTarget(_billboard, false);
        foreach (Holoville.HOTween.Tweener tween in billboardTweens)
            tween.Kill();
        HOTween.Kill(_tweenId);

        //트랜스폼 초기화
        if (_bodyScaleTweener != null)
        {
            _bodyScaleTweener.Kill();
            _bodyScaleTweener = null;
        }
        // Resetting the parent's position undoes the death fling.
        _body.parent.localPosition = Vector3.zero;
        _body.localScale = Vector3.one * _defaultBodyScale;
        _billboard.PositionOffset = Vector3.zero;
        _billboard.RotationPivot = Vector3.zero;
        _billboard.RotationOffset = Quaternion.identity;
        _shadow.localScale = Vector3.one * _defaultShadowScale;
    }

    public void SetColor(Color c)
    {
        //color 트윈 진행중이면 트윈 캔슬
        if (_spineColorTweener != null)
        {
            _spineColorTweener.Kill();
            _spineColorTweener = null;
        }
        _spine.Color = c;
    }

    private void SetColorTransition(Color c, float duration, float delay = 0f)
    {
        //color 트윈이 진행중이면 트윈 캔슬
        if (_spineColorTweener != null)
        {
            _spineColorTweener.Kill();
        }
        // Only the latest color tween is kept, so SetColor and ResetAnimation can cancel it.
        _spineColorTweener = _spine.TweenTo("Color", c, duration, false, delay, 1, LoopType.Restart, true, EaseType.Linear);
    }

    private void SetAlphaTransition(float a, float duration, float delay = 0f)
    {
        //alpha 트윈이 진행중이면 트윈 캔슬
        if (_spineAlphaTweener != null)
        {
            _spineAlphaTweener.Kill();
        }
        // As with color, any earlier alpha tween is killed before the new one is stored.
        _spineAlphaTweener = _spine.TweenTo("Alpha", a, duration, false, delay, 1, LoopType.Restart, true, EaseType.EaseOutExpo);
    }

    public void SetShadowEnable(bool enable)
    {
        _shadow.gameObject.SetActive(enable);
    }
}
