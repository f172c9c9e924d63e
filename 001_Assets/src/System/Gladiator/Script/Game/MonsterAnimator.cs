/*
 * Drives a monster's visual reactions: a Spine skeleton for its clips, and a set of tween tracks
 * for the billboard offset, rotation, world position, scale, tint, alpha and shadow colour. Awake
 * binds each track to the property it writes and builds an extra face-only hit clip from
 * "Attacked". The Play methods fill tracks through SetTween(index, start, end, duration, ease) and
 * arm them with InitTween(part count), while InitTween(0) clears a track. Update advances every
 * track each frame, then switches track 0 between idle, move and stop based on the monster's sleep
 * and movement state. A shared local time scale slows or speeds both the tweens and the Spine
 * clips.
 */
using System;
using System.Collections;
using System.Linq;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using GameCommon.Data;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/MonsterAnimator")]
public class MonsterAnimator : MonoBehaviour
{
    private GameMonster _gameMonster;
    private Transform _bodyTransform;

    private FastSpine _spine;

    private CameraFacingBillboard _billboard;

    private tk2dSprite _shadow;

    /// <summary>
    /// Base local scale of the body. It is applied on Awake, restored by ResetTransition, and
    /// multiplied into both ends of every scale tween, so hit and death punches are relative to it.
    /// </summary>
    public float DefaultScale = 1f;
    public float ShadowScale = 1f;
    /// <summary>
    /// Shadow tint that ResetTransition restores after a death fade has changed the shadow colour.
    /// </summary>
    public Color ShadowColor = Color.white;

    /// <summary>
    /// Skeleton bounds captured once in Awake. They supply the rotation pivot (bounds centre times
    /// lossy scale) and the reference size for hit-scale normalization.
    /// </summary>
    private Bounds _spineBounds;

    /// <summary>
    /// Local speed factor. Tween durations are divided by it and Spine track speeds are multiplied
    /// by it. SetTimeScale rescales running work when it changes.
    /// </summary>
    private float _timeScale = 1.0f;

    private SimpleAnimationSequence<Vector3> _positionOffsetAnimation;
    private SimpleAnimationSequence<float> _rotationOffsetAnimation;

    private SimpleAnimationSequence<float> _positionXAnimation;
    private SimpleAnimationSequence<float> _positionYAnimation;
    private SimpleAnimationSequence<float> _positionZAnimation;

    private SimpleAnimationSequence<Vector3> _scaleAnimation;

    private SimpleAnimationSequence<Color> _colorAnimation;
    private SimpleAnimationSequence<float> _alphaAnimation;
    private SimpleAnimationSequence<Color> _shadowColorAnimation;

    /// <summary>
    /// Set only when BuildFacialAnimation registered "AttackedFacial". PlayHit checks it before
    /// playing that clip on track 1.
    /// </summary>
    private bool _hasFacialAnimation;

    #region MonoBehaviour Implementations

    protected void Awake()
    {
        _gameMonster = GetComponent<GameMonster>();
        _bodyTransform = _gameMonster.Body;
        // Applied before the bounds are read and before any scale tween runs, so later pivots use
        // the default scale.
        _bodyTransform.localScale = Vector3.one * DefaultScale;

        _spine = _bodyTransform.GetComponent<FastSpine>();
        // Loads the skeleton data only if the FastSpine component has not loaded it yet. Every
        // later call that touches Skeleton needs it.
        if(_spine.Skeleton == null)
        {
            _spine.Load(_spine.DataAsset);
        }
        _spineBounds = _spine.GetBounds();

        _billboard = _bodyTransform.GetComponent<CameraFacingBillboard>();

        _shadow = _gameMonster.Shadow.GetComponent<tk2dSprite>();

        // Each callback gets the previous progress p, the current progress c and the tween t. This
        // one writes an absolute interpolated value, so stopping the tween leaves the last written
        // offset in place.
        _positionOffsetAnimation = new SimpleAnimationSequence<Vector3>((p, c, t) => _billboard.PositionOffset = t.StartValue + (t.EndValue - t.StartValue) * c, partCount: 4);
        _rotationOffsetAnimation = new SimpleAnimationSequence<float>((p, c, t) => _billboard.RotationOffset = Quaternion.Euler(0, 0, t.StartValue + (t.EndValue - t.StartValue) * c), partCount: 1);

        // The X, Y and Z tracks add only the step (c - p) times the tween's range, turned into the
        // monster's local orientation. Over a full tween the steps sum to the whole range. These
        // tracks therefore move Position relative to wherever it is, and several tracks can move
        // it at the same time.
        _positionXAnimation = new SimpleAnimationSequence<float>((p, c, t) => _gameMonster.Position += _gameMonster.transform.localRotation * (Vector3.right * (t.EndValue - t.StartValue) * (c - p)), partCount: 1);
        _positionYAnimation = new SimpleAnimationSequence<float>((p, c, t) => _gameMonster.Position += _gameMonster.transform.localRotation * (Vector3.up * (t.EndValue - t.StartValue) * (c - p)));
        _positionZAnimation = new SimpleAnimationSequence<float>((p, c, t) => _gameMonster.Position += _gameMonster.transform.localRotation * (Vector3.forward * (t.EndValue - t.StartValue) * (c - p)), partCount: 1);

        // Besides scaling the body, this keeps the billboard pivot at the scaled bounds centre on
        // every step, so any rotation stays centred while the size changes.
        _scaleAnimation = new SimpleAnimationSequence<Vector3>((p, c, t) =>
        {
            _bodyTransform.localScale = t.StartValue + (t.EndValue - t.StartValue) * c;
            _billboard.RotationPivot = new Vector3(_bodyTransform.lossyScale.x * _spineBounds.center.x,
                _bodyTransform.lossyScale.y * _spineBounds.center.y, _bodyTransform.lossyScale.z * _spineBounds.center.z);
        }, partCount: 1);

        _colorAnimation = new SimpleAnimationSequence<Color>((p, c, t) => _spine.Color = t.StartValue + (t.EndValue - t.StartValue) * c);
        _alphaAnimation = new SimpleAnimationSequence<float>((p, c, t) => _spine.Alpha = t.StartValue + (t.EndValue - t.StartValue) * c);
        _shadowColorAnimation = new SimpleAnimationSequence<Color>((p, c, t) => _shadow.color = t.StartValue + (t.EndValue - t.StartValue) * c);

        BuildFacialAnimation();
    }

    /// <summary>
    /// Builds "AttackedFacial" from the "Attacked" clip. It copies only the rotate, translate,
    /// scale and colour timelines of bones or slots whose names start with "face"
    /// (case-insensitive), and attachment timelines whose slot or setup attachment starts with
    /// "face". Each copy gets one extra frame at 0.2 s, and the new clip is 0.2 s long. If
    /// "Attacked" is missing or nothing matches, no clip is added and _hasFacialAnimation stays
    /// false.
    /// </summary>
    private void BuildFacialAnimation()
    {
        var attackedAnimation = GetAnimationData("Attacked");
        if(attackedAnimation == null) return;

        var newTimelines = new System.Collections.Generic.List<Spine.Timeline>();

        foreach(var rotateTimeline in attackedAnimation.timelines.Select(t => t as Spine.RotateTimeline).Where(t => t != null))
        {
            var boneName = _spine.Skeleton.Data.Bones[rotateTimeline.BoneIndex].Name;
            if(!boneName.StartsWith("face", StringComparison.OrdinalIgnoreCase)) continue;
            // Sized one frame larger than the source to hold the appended 0.2 s frame.
            var newRotateTimeline = new Spine.RotateTimeline(rotateTimeline.FrameCount + 1)
            {
                BoneIndex = rotateTimeline.BoneIndex
            };
            // Marks every copied frame's curve as linear, whatever easing the source frames used.
            for(var i = 0; i < rotateTimeline.FrameCount; i++)
            {
                newRotateTimeline.SetLinear(i);
            }
            for(var i = 0; i < rotateTimeline.Frames.Length; i++)
            {
                newRotateTimeline.Frames[i] = rotateTimeline.Frames[i];
            }
            // Rotate frames are stored as (time, angle) pairs in Frames, so the last entry is the
            // final angle. The extra frame repeats it.
            newRotateTimeline.SetFrame(rotateTimeline.FrameCount, 0.2f, rotateTimeline.Frames[rotateTimeline.Frames.Length - 1]);
            newTimelines.Add(newRotateTimeline);
        }

        foreach(var transelateTimeline in attackedAnimation.timelines.Select(t => t as Spine.TranslateTimeline).Where(t => t != null))
        {
            var boneName = _spine.Skeleton.Data.Bones[transelateTimeline.BoneIndex].Name;
            if(!boneName.StartsWith("face", StringComparison.OrdinalIgnoreCase)) continue;
            var newTranslateTimeline = new Spine.TranslateTimeline(transelateTimeline.FrameCount + 1)
            {
                BoneIndex = transelateTimeline.BoneIndex
            };
            for(var i = 0; i < transelateTimeline.FrameCount; i++)
            {
                newTranslateTimeline.SetLinear(i);
            }
            var frameLength = transelateTimeline.Frames.Length;
            for(var i = 0; i < frameLength; i++)
            {
                newTranslateTimeline.Frames[i] = transelateTimeline.Frames[i];
            }
            // Translate frames are (time, x, y) triples, so the last two entries are the final x
            // and y, which the extra frame repeats.
            newTranslateTimeline.SetFrame(transelateTimeline.FrameCount, 0.2f, transelateTimeline.Frames[frameLength - 2], transelateTimeline.Frames[frameLength - 1]);
            newTimelines.Add(newTranslateTimeline);
        }

        foreach(var scaleTimeline in attackedAnimation.timelines.Select(t => t as Spine.ScaleTimeline).Where(t => t != null))
        {
            var boneName = _spine.Skeleton.Data.Bones[scaleTimeline.BoneIndex].Name;
            if(!boneName.StartsWith("face", StringComparison.OrdinalIgnoreCase)) continue;
            var newScaleTimeline = new Spine.ScaleTimeline(scaleTimeline.FrameCount + 1)
            {
                BoneIndex = scaleTimeline.BoneIndex
            };
            for(var i = 0; i < scaleTimeline.FrameCount; i++)
            {
                newScaleTimeline.SetLinear(i);
            }
            var frameLength = scaleTimeline.Frames.Length;
            for(var i = 0; i < frameLength; i++)
            {
                newScaleTimeline.Frames[i] = scaleTimeline.Frames[i];
            }
            // Same triple layout as translate: the final x and y scale are repeated in the extra
            // frame.
            newScaleTimeline.SetFrame(scaleTimeline.FrameCount, 0.2f, scaleTimeline.Frames[frameLength - 2], scaleTimeline.Frames[frameLength - 1]);
            newTimelines.Add(newScaleTimeline);
        }

        foreach(var colorTimeline in attackedAnimation.timelines.Select(t => t as Spine.ColorTimeline).Where(t => t != null))
        {
            var slotName = _spine.Skeleton.Data.Slots[colorTimeline.SlotIndex].Name;
            if(!slotName.StartsWith("face", StringComparison.OrdinalIgnoreCase)) continue;
            var newColorTimeline = new Spine.ColorTimeline(colorTimeline.FrameCount + 1)
            {
                SlotIndex = colorTimeline.SlotIndex
            };
            for(var i = 0; i < colorTimeline.FrameCount; i++)
            {
                newColorTimeline.SetLinear(i);
            }
            var frameLength = colorTimeline.Frames.Length;
            for(var i = 0; i < frameLength; i++)
            {
                newColorTimeline.Frames[i] = colorTimeline.Frames[i];
            }
            // Colour frames are (time, r, g, b, a), so the last four entries give the final
            // colour.
            newColorTimeline.setFrame(colorTimeline.FrameCount, 0.2f, colorTimeline.Frames[frameLength - 4], colorTimeline.Frames[frameLength - 3],
                colorTimeline.Frames[frameLength - 2], colorTimeline.Frames[frameLength - 1]);
            newTimelines.Add(newColorTimeline);
        }

        foreach(var attachmentTimeline in attackedAnimation.timelines.Select(t => t as Spine.AttachmentTimeline).Where(t => t != null))
        {
            var slotData = _spine.Skeleton.Data.Slots[attachmentTimeline.SlotIndex];
            // Slots without a name or a setup attachment are skipped, because the appended frame
            // needs the setup attachment name.
            if(string.IsNullOrEmpty(slotData.Name) || string.IsNullOrEmpty(slotData.AttachmentName)) continue;
            if(!slotData.Name.StartsWith("face", StringComparison.OrdinalIgnoreCase) && !slotData.AttachmentName.StartsWith("face", StringComparison.OrdinalIgnoreCase)) continue;
            var newAttachmentTimeline = new Spine.AttachmentTimeline(attachmentTimeline.FrameCount + 1)
            {
                slotIndex = attachmentTimeline.SlotIndex
            };
            for(var i = 0; i < attachmentTimeline.FrameCount; i++)
            {
                newAttachmentTimeline.setFrame(i, attachmentTimeline.Frames[i], attachmentTimeline.AttachmentNames[i]);
            }
            // Appends a frame at 0.2 s that switches the slot back to its setup attachment.
            newAttachmentTimeline.setFrame(attachmentTimeline.FrameCount, 0.2f, slotData.AttachmentName);
            newTimelines.Add(newAttachmentTimeline);
        }

        if(!newTimelines.Any()) return;

        var newAnimation = new Spine.Animation("AttackedFacial", newTimelines, 0.2f);
        _spine.Skeleton.Data.AddAnimation(newAnimation);
        _hasFacialAnimation = true;
    }

    protected void OnSpawned()
    {
        // Resets the time scale before StopAnimation, so clips started by Update after a spawn run
        // at normal speed.
        _timeScale = 1.0f;
        StopAnimation();
    }

    protected void OnDespawned()
    {
        // Clears all tween tracks and visual overrides so that the next spawn does not start
        // faded, tinted, scaled or offset.
        ResetTransition();
    }

    /// <summary>
    /// Tween tracks advance first, and they advance even when the monster is dead, so death and
    /// fade motions still play. The clip logic below is skipped for dead monsters, so a death clip
    /// is not replaced by idle or move.
    /// </summary>
    protected void Update()
    {
        _positionOffsetAnimation.Update();
        _rotationOffsetAnimation.Update();
        _positionXAnimation.Update();
        _positionYAnimation.Update();
        _positionZAnimation.Update();
        _scaleAnimation.Update();
        _colorAnimation.Update();
        _alphaAnimation.Update();
        _shadowColorAnimation.Update();

        if (_gameMonster.BasicState == GameMonster.BasicStateType.Dead) return;

        bool isSleep = _gameMonster.GetCondition(MonsterCondition.Sleep).Active;
        bool canMove = _gameMonster.CanMove();

        if(_spine.AnimationState == null) return;

        var currentAnimation = _spine.AnimationState.GetCurrent(0);

        // Nothing is on track 0. A sleeping monster is left with no clip; otherwise it starts
        // walking or idling depending on CanMove.
        if (currentAnimation == null)
        {
            if (isSleep) return;
            if(canMove)
            {
                PlayWalk();
            }
            else
            {
                PlayIdle();
            }
        }
        else
        {
            // Sleep clears all tracks and returns the skeleton to its setup pose on every frame
            // while it lasts.
            if(isSleep)
            {
                StopAnimation();
                return;
            }

            if(currentAnimation.Animation.name == "Idle" && canMove)
            {
                PlayWalk();
            }
            else if(currentAnimation.Animation.name == "Move" && !canMove)
            {
                PlayIdle();
            }
            else if(!currentAnimation.loop && currentAnimation.time > currentAnimation.endTime)
            {
                if(canMove)
                {
                    PlayWalk();
                }
                else
                {
                    PlayIdle();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Rescales the running work by old scale / new scale. For example, moving from scale 1 to 2
    /// turns a 0.4 s remaining offset tween into 0.2 s and a track speed of 1.5 into 3. Only the
    /// position-offset tweens from TweenIndex onward are rescaled. Other tween tracks keep the
    /// durations they were given.
    /// </summary>
    public void SetTimeScale(float scale)
    {
        for(var i = _positionOffsetAnimation.TweenIndex; i < _positionOffsetAnimation.TweenLength; i++)
        {
            _positionOffsetAnimation.TweenList[i].Duration = _positionOffsetAnimation.TweenList[i].Duration * _timeScale / scale;
        }

        if(_spine.AnimationState != null)
        {
            var currentAnimation = _spine.AnimationState.GetCurrent(0);
            if (currentAnimation != null)
            {
                currentAnimation.TimeScale = currentAnimation.TimeScale / _timeScale * scale;
            }
        }

        _timeScale = scale;
    }

    /// <summary>
    /// ClearPose returns bones and slots to the setup pose after the skin changes.
    /// </summary>
    public void SetSkin(string skinName)
    {
        _spine.Skeleton.SetSkin(skinName);
        ClearPose();
    }

    public Spine.Animation GetAnimationData(string animationName)
    {
        return _spine.Skeleton.Data.FindAnimation(animationName);
    }

    public Spine.TrackEntry GetCurrentAnimationState()
    {
        return _spine.AnimationState.GetCurrent(0);
    }

    /// <summary>
    /// Both overloads pass the clip through FastSpine with the local time scale folded in. The
    /// second overload multiplies it by the caller's own factor. The result reports whether the
    /// clip was started; PlayDie and PlayBossDie fall back to another clip when it is false.
    /// </summary>
    public bool PlayAnimation(string animationName, bool loop)
    {
        return _spine.PlayAnimation(animationName, loop, _timeScale);
    }

    public bool PlayAnimation(string animationName, bool loop, float timeScale, float timeSkip, float updateDelayTime, float updateDelayDuration)
    {
        return _spine.PlayAnimation(animationName, loop, _timeScale * timeScale, timeSkip, updateDelayTime, updateDelayDuration);
    }

    /// <summary>
    /// Empties every Spine track and resets the pose. Update then picks idle or move on the next
    /// frame unless the monster is asleep or dead.
    /// </summary>
    public void StopAnimation()
    {
        _spine.AnimationState.ClearTracks();
        _spine.Skeleton.SetToSetupPose();
    }

    /// <summary>
    /// The coroutine runs on the GameMonster component, not on this one.
    /// </summary>
    public Coroutine PlayAnimationOnRepeat(string animationName, Func<bool> condition)
    {
        return _gameMonster.StartCoroutine(ProcessPlayAnimationOnRepeat(animationName, condition));
    }

    /// <summary>
    /// Replays a one-shot clip every time a FixedUpdate timer of the clip's duration expires, for
    /// as long as the condition holds and the monster is alive. It ends immediately if the clip
    /// does not exist.
    /// </summary>
    private IEnumerator ProcessPlayAnimationOnRepeat(string animationName, Func<bool> condition)
    {
        var animationData = GetAnimationData(animationName);
        if(animationData == null) yield break;

        var timer = new ActiveTimer(TimerUpdateType.FixedUpdate);
        while(condition() && _gameMonster.BasicState != GameMonster.BasicStateType.Dead)
        {
            if(!timer.Active)
            {
                timer.Start(animationData.duration);
                PlayAnimation(animationName, false);
            }
            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // When the loop ends, clears the tracks only if this clip is still playing. If another
        // clip has taken over, only the pose is reset, so that clip keeps running.
        var state = GetCurrentAnimationState();
        if(state != null && state.Animation.Name == animationName)
        {
            StopAnimation();
        }
        else
        {
            ClearPose();
        }
    }

    public void ClearPose()
    {
        _spine.Skeleton.SetToSetupPose();
    }

    public void PlayIdle()
    {
        PlayAnimation("Idle", true);
    }

    public void PlayAttack()
    {
        PlayAnimation("Attack", false);
    }

    /// <summary>
    /// Plays the attack clip and schedules a lunge on the billboard offset timed so the forward
    /// strike ends at swingTime. The parts are a wait, a wind-up back to half the range, a 0.05 s
    /// strike to the full range and a 0.3 s return. With swingTime 1.0: a 0.25 s wait, then 0.7 s
    /// wind-up, then the strike. With swingTime 0.5: the wind-up shrinks to 0.45 s and the wait to
    /// 0. Below 0.05 s the wind-up part is left out and the index counts only the parts actually
    /// set.
    /// </summary>
    public void PlayAttack(float range, float swingTime)
    {
        PlayAnimation("Attack", false);

        float duration = 0.7f;
        if(duration + 0.05f > swingTime)
            duration = Mathf.Max(swingTime - 0.05f, 0);

        var i = 0;
        _positionOffsetAnimation.SetTween(i, Vector3.zero, Vector3.zero, Mathf.Max(swingTime - 0.05f - duration, 0) / _timeScale, Linear.EaseNone);
        i++;
        if(duration > 0)
        {
            _positionOffsetAnimation.SetTween(i, _positionOffsetAnimation.TweenList[i - 1].EndValue, new Vector3(0, 0, -range * 0.5f), duration / _timeScale, Linear.EaseNone);
            i++;
        }
        _positionOffsetAnimation.SetTween(i, _positionOffsetAnimation.TweenList[i - 1].EndValue, new Vector3(0, 0, range), 0.05f / _timeScale, Linear.EaseNone);
        i++;
        _positionOffsetAnimation.SetTween(i, _positionOffsetAnimation.TweenList[i - 1].EndValue, Vector3.zero, 0.3f / _timeScale, Linear.EaseNone);
        i++;
        _positionOffsetAnimation.InitTween(i);
    }

    public void PlayWalk()
    {
        PlayAnimation("Move", true);
    }

    /// <summary>
    /// Maps the hit kind to its settings: 0 normal, 1 critical, 2 resist, 3 armour, 4 invincible.
    /// Any other value uses the normal hit.
    /// </summary>
    private Data.HitAnimation GetHitAnimation(int state)
    {
        switch(state)
        {
            case 0:
                return G.GameSettings.MonsterNormalHit;
            case 1:
                return G.GameSettings.MonsterCriticalHit;
            case 2:
                return G.GameSettings.MonsterResistHit;
            case 3:
                return G.GameSettings.MonsterArmorHit;
            case 4:
                return G.GameSettings.MonsterInvincibleHit;
            default:
                return G.GameSettings.MonsterNormalHit;
        }
    }

    /// <summary>
    /// Hit reaction. A boss gets the face clip on track 1 only while idling or moving. Any other
    /// monster restarts its current clip from zero unless it is attacking, plus the face clip when
    /// one exists. Both then get a tint flash, a scale punch and an elastic shake.
    /// </summary>
    public void PlayHit(int state = 0)
    {
        var currentAnimation = _spine.AnimationState.GetCurrent(0);
        if(currentAnimation != null)
        {
            if(_gameMonster.IsBoss)
            {
                if(_hasFacialAnimation)
                {
                    if(currentAnimation.Animation.name == "Idle" || currentAnimation.Animation.name == "Move")
                    {
                        _spine.AnimationState.SetAnimation(1, "AttackedFacial", false);
                    }
                }
            }
            else if(currentAnimation.Animation.name != "Attack")
            {
                currentAnimation.Time = 0;
                // LastTime is set below zero together with Time, so the track treats the restart
                // as beginning before its first frame.
                currentAnimation.LastTime = -1;
                if(_hasFacialAnimation)
                {
                    _spine.AnimationState.SetAnimation(1, "AttackedFacial", false);
                }
            }
        }

        var hit = GetHitAnimation(state);
        // Hit colours are stored as four 0–255 channel values and are converted through Color32.
        var hitColor = (Color)new Color32((byte)hit.Color[0], (byte)hit.Color[1], (byte)hit.Color[2], (byte)hit.Color[3]);
        var hitScale = hit.Scale;
        var shake = hit.Shake;

        // Bosses use a fixed forward shake, a 0.6-alpha tint and a zero input scale in place of
        // the configured values.
        if(_gameMonster.IsBoss)
        {
            hitScale = Vector3.zero;
            hitColor.a = 0.6f;
            shake = new Vector3(0, 0, 0.3f);
        }

        SetColor(hitColor);
        var blendColor = hitColor;
        blendColor.a = 0;
        // The tint holds for ColorDuration, then fades over 0.1 s to the same colour at alpha 0,
        // which is the neutral alpha that ResetTransition also uses.
        SetColorTransition(blendColor, 0.1f, hit.ColorDuration);

        var skeletonDataSize = new Vector3(15, 15);
        var currentSize = _spineBounds.size;
        if(Mathf.Abs(currentSize.x) < Mathf.Epsilon) currentSize.x = 15;
        if(Mathf.Abs(currentSize.y) < Mathf.Epsilon) currentSize.y = 15;
        // Scales the configured deviation from 1 by 15 / bounds size, so larger skeletons bulge
        // proportionally less. For example, a hit scale of 1.2 on a skeleton 30 units wide gives 1
        // + 0.2 × 15 / 30 = 1.1. A zero bounds extent is treated as 15, which keeps the configured
        // value. The y term also uses the x entry of the reference size; both entries are 15.
        hitScale = new Vector3(1f + (hitScale.x - 1f) * skeletonDataSize.x / currentSize.x, 1f + (hitScale.y - 1f) * skeletonDataSize.x / currentSize.y, hitScale.z);

        _scaleAnimation.SetTween(0, hitScale * DefaultScale, Vector3.one * DefaultScale, hit.ScaleDuration, Elastic.EaseOut, easeOvershootOrAmplitude: hit.ScaleAmplitude, easePeriod: hit.ScalePeriod);
        _scaleAnimation.InitTween(1);

        _positionOffsetAnimation.SetTween(0, shake, Vector3.zero, hit.ShakeDuration, Elastic.EaseOut, easeOvershootOrAmplitude: hit.ShakeAmplitude, easePeriod: hit.ShakePeriod);
        _positionOffsetAnimation.InitTween(1);
    }

    /// <summary>
    /// Simple death: plays "Die" or loops "Attacked" when there is no Die clip. After 30% of
    /// MonsterDeathTime, the body and shadow fade out over 0.5 s.
    /// </summary>
    public void PlayDie()
    {
        ResetTransition();

        var isDieAnimation = PlayAnimation("Die", false);
        if(!isDieAnimation)
        {
            PlayAnimation("Attacked", true);
        }

        float destroyDelay = Mathf.Max(0, G.GameSettings.MonsterDeathTime * 0.3f);
        SetAlphaTransition(0f, 0.5f, destroyDelay);
        SetShadowColorTransition(new Color(1, 1, 1, 0), 0.5f, destroyDelay);
    }

    /// <summary>
    /// Full death motion. Each field of the descriptor's (or the override's) death settings falls
    /// back to GameSettings when unset. A random rate picked from the rate range scales both the
    /// duration and the travel distance. For example, a rate of 1.2 with a 0.5 s duration and x
    /// distance 2 gives 0.6 s and 2.4 units.
    /// </summary>
    public void PlayDie(int state, bool isAlpha, MonsterDeathAnimation overrideParameter = null)
    {
        ResetTransition();

        var deathAnimation = overrideParameter ?? _gameMonster.Descriptor.DeathAnimation;

        var rateRange = deathAnimation.RateRange.HasValue ? deathAnimation.RateRange.Value.ToVector2() : G.GameSettings.MonsterDeathAnimationRateRange;
        var duration = deathAnimation.Duration ?? G.GameSettings.MonsterDeathAnimationTime;
        var distance = deathAnimation.Distance.HasValue ? deathAnimation.Distance.Value.ToVector3() : G.GameSettings.MonsterDeathAnimationDistance;
        var normalScale = deathAnimation.NormalScale.HasValue ? deathAnimation.NormalScale.Value.ToVector3() : G.GameSettings.MonsterDeathScaleNormal;
        var criticalScale = deathAnimation.CriticalScale.HasValue ? deathAnimation.CriticalScale.Value.ToVector3() : G.GameSettings.MonsterDeathScaleCritical;
        var resistScale = deathAnimation.ResistScale.HasValue ? deathAnimation.ResistScale.Value.ToVector3() : G.GameSettings.MonsterDeathScaleResist;
        // Rolling only happens on a critical kill (state 1) when the settings allow it.
        var isRoll = deathAnimation.Roll && state == 1;
        var rollAngle = deathAnimation.RollAngle ?? (540f + UnityEngine.Random.Range(-45f, 45f));
        // X direction: unset or true picks a random side, and false always uses the positive side.
        // Z direction: only an explicit true picks randomly. Unset or false keeps it positive.
        var randomXDirection = deathAnimation.RandomXDirection == null || (bool)deathAnimation.RandomXDirection ? UnityEngine.Random.value > 0.5f : true;
        var randomZDirection = deathAnimation.RandomZDirection != null && (bool)deathAnimation.RandomZDirection ? UnityEngine.Random.value > 0.5f : true;

        float rate = UnityEngine.Random.Range(rateRange.x, rateRange.y);

        float totalDuration = rate * duration;

        if(isRoll)
        {
            PlayAnimation("Attacked", true);
        }
        else
        {
            var isDeadAnimation = PlayAnimation("Die", false);
            if (isDeadAnimation)
            {
                // When the Die clip plays, its fixed length replaces the rate-scaled duration
                // unless the settings set OverrideDuration.
                if(!deathAnimation.OverrideDuration)
                    totalDuration = 0.5666667f;
            }
            else
            {
                PlayAnimation("Attacked", true);
            }
        }

        float xDistance = rate * distance.x;
        float yDistance = rate * distance.y;
        float zDistance = rate * distance.z;

        _positionXAnimation.SetTween(0, 0, randomXDirection ? xDistance : -xDistance, totalDuration, Quad.EaseOut);
        _positionXAnimation.InitTween(1);

        _positionYAnimation.SetTween(0, 0, yDistance, totalDuration * 0.2f, Circ.EaseOut);
        // The Y track works in steps, so the net change over both parts is yDistance +
        // (-Position.y - yDistance) = -Position.y, read at call time. For example, from a height
        // of 1 with yDistance 3, the body rises to 4 and then bounces down to 0.
        _positionYAnimation.SetTween(1, yDistance, -_gameMonster.Position.y, totalDuration * 0.8f, Bounce.EaseOut);
        _positionYAnimation.InitTween(2);

        _positionZAnimation.SetTween(0, 0, randomZDirection ? zDistance : -zDistance, totalDuration, Quad.EaseOut);
        _positionZAnimation.InitTween(1);

        if(isRoll)
        {
            // The roll turns the same way as the X knockback.
            _rotationOffsetAnimation.SetTween(0, 0, rollAngle * (randomXDirection ? 1 : -1), totalDuration, Linear.EaseNone);
            _rotationOffsetAnimation.InitTween(1);
        }

        var hitColor = new Color(255, 0, 0, 1);
        var blendColor = new Color(0, 0, 0, 0.3f);

        var colorDuration = 0.05f;
        var colorBlendDuration = 0.1f;

        // Sets the flash colour at once. After 0.05 s it fades over 0.1 s to a faint dark tint.
        SetColor(hitColor);
        SetColorTransition(blendColor, colorBlendDuration, colorDuration);

        if(isAlpha)
        {
            // Fades the body and shadow only when asked. It waits 30% of MonsterDeathTime, then
            // fades over 0.5 s.
            float destroyDelay = Mathf.Max(0, G.GameSettings.MonsterDeathTime * 0.3f);
            SetAlphaTransition(0f, 0.5f, destroyDelay);
            SetShadowColorTransition(new Color(1, 1, 1, 0), 0.5f, destroyDelay);
        }

        var targetScale = Vector3.one;
        // States other than 0–2 keep a scale of one, which gives no punch.
        switch(state)
        {
            case 0: targetScale = normalScale; break;
            case 1: targetScale = criticalScale; break;
            case 2: targetScale = resistScale; break;
        }

        _scaleAnimation.SetTween(0, targetScale * DefaultScale, Vector3.one * DefaultScale, 0.2f, Elastic.EaseOut, easeOvershootOrAmplitude: 1, easePeriod: 0.6f);
        _scaleAnimation.InitTween(1);
    }

    /// <summary>
    /// Boss death. Loops "Attacked", or "Defeat" when that clip is missing. It shakes sideways and
    /// blinks red for about BossLootingTime, then fades out.
    /// </summary>
    public void PlayBossDie()
    {
        ResetTransition();

        if(!PlayAnimation("Attacked", true))
        {
            PlayAnimation("Defeat", true);
        }

        var i = 0;
        // Each shake cycle lasts 0.16 s: right 0.5, left through to -0.5, then back to zero. With
        // BossLootingTime 2, that makes 12 cycles and 36 parts lasting 1.92 s.
        for(var n = 0; n < Mathf.FloorToInt(G.GameSettings.BossLootingTime / 0.16f); n++)
        {
            _positionOffsetAnimation.SetTween(i, Vector3.zero, Vector3.right * 0.5f, 0.04f, Linear.EaseNone);
            i++;
            _positionOffsetAnimation.SetTween(i, _positionOffsetAnimation.TweenList[i - 1].EndValue, _positionOffsetAnimation.TweenList[i - 1].EndValue + Vector3.left * 0.5f * 2, 0.08f, Linear.EaseNone);
            i++;
            _positionOffsetAnimation.SetTween(i, _positionOffsetAnimation.TweenList[i - 1].EndValue, _positionOffsetAnimation.TweenList[i - 1].EndValue + Vector3.right * 0.5f, 0.04f, Linear.EaseNone);
            i++;
        }
        _positionOffsetAnimation.InitTween(i);

        // Red at alpha 0 gives no visible tint. The blink tweens fade the alpha up to full red and
        // back.
        var normalColor = Color.red;
        normalColor.a = 0;
        SetColor(normalColor);
        i = 0;

        var destroyDuration = Mathf.Max(0f, G.GameSettings.BossLootingTime - 0.5f);
        // Each blink lasts 0.2 s. With BossLootingTime 2, (2 − 0.5) / 0.2 = 7.5, which rounds down
        // to 7 blinks over 1.4 s.
        var count = Mathf.FloorToInt(destroyDuration / 0.2f);
        for(var j = 0; j < count; j++)
        {
            _colorAnimation.SetTween(i, normalColor, Color.red, 0.1f, Linear.EaseNone);
            i++;
            SimpleTweenEvent complete = null;
            // Only the last blink's completion starts the 0.5 s fade of the body and shadow. With
            // zero blinks, no fade is scheduled.
            if(j == count - 1)
            {
                complete = () =>
                {
                    SetAlphaTransition(0f, 0.5f, 0f);
                    SetShadowColorTransition(new Color(1, 1, 1, 0), 0.5f, 0f);
                };
            }
            _colorAnimation.SetTween(i, _colorAnimation.TweenList[i - 1].EndValue, normalColor, 0.1f, Linear.EaseNone, onCompletEvent: complete);
            i++;
        }

        _colorAnimation.InitTween(i);
    }

    /// <summary>
    /// Clears the billboard pivot and tilt that PlayFallDown left. Other tracks are not touched.
    /// </summary>
    public void PlayStand()
    {
        _billboard.RotationPivot = Vector3.zero;
        _billboard.RotationOffset = Quaternion.identity;
    }

    /// <summary>
    /// Stops any shake, puts the pivot at the scaled bounds centre so the body tips around its
    /// middle, and rotates it 90° to a random side over 0.2 s.
    /// </summary>
    public void PlayFallDown()
    {
        _positionOffsetAnimation.InitTween(0);
        _billboard.PositionOffset = Vector3.zero;

        var center = _spineBounds.center;
        _billboard.RotationPivot = new Vector3(_bodyTransform.lossyScale.x * center.x,
                _bodyTransform.lossyScale.y * center.y, _bodyTransform.lossyScale.z * center.z);
        _rotationOffsetAnimation.SetTween(0, 0, 90f * (Random.value > 0.5f ? 1 : -1), 0.2f, Linear.EaseNone);
        _rotationOffsetAnimation.InitTween(1);
    }

    /// <summary>
    /// Clears any clip and all visual overrides before playing the "Special" clip.
    /// </summary>
    public void PlayRevive()
    {
        StopAnimation();
        ResetTransition();

        PlayAnimation("Special", false);
    }

    /// <summary>
    /// A knockback hop using only the GameSettings values, with no random rate. The Y parts net to
    /// zero, so the body lands at its starting height. X and the spin share one random direction. Z
    /// always moves forward.
    /// </summary>
    public void PlayDeadSpawn()
    {
        ResetTransition();

        var randomDirection = UnityEngine.Random.value > 0.5f;
        var duration = G.GameSettings.MonsterDeathAnimationTime;

        var distance = G.GameSettings.MonsterDeathAnimationDistance;
        var xDistance = distance.x;
        var yDistance = distance.y;
        var zDistance = distance.z;

        _positionXAnimation.SetTween(0, 0, randomDirection ? xDistance : -xDistance, duration, Quad.EaseOut);
        _positionXAnimation.InitTween(1);

        _positionYAnimation.SetTween(0, 0, yDistance, duration * 0.2f, Circ.EaseOut);
        _positionYAnimation.SetTween(1, yDistance, 0, duration * 0.8f, Bounce.EaseOut);
        _positionYAnimation.InitTween(2);

        _positionZAnimation.SetTween(0, 0, zDistance, duration, Quad.EaseOut);
        _positionZAnimation.InitTween(1);

        _rotationOffsetAnimation.SetTween(0, 0, 360f * (randomDirection ? 1 : -1), duration, Linear.EaseNone);
        _rotationOffsetAnimation.InitTween(1);

        var normalScale = G.GameSettings.MonsterDeathScaleNormal;

        _scaleAnimation.SetTween(0, normalScale * DefaultScale, Vector3.one * DefaultScale, 1f, Elastic.EaseOut, easeOvershootOrAmplitude: 1, easePeriod: 0.6f);
        _scaleAnimation.InitTween(1);
    }

    /// <summary>
    /// Empties every tween track and then writes neutral values. Stopping a track leaves its last
    /// interpolated value behind, so the direct writes are what restore the look.
    /// </summary>
    private void ResetTransition()
    {
        SetColor(Color.clear);

        _alphaAnimation.InitTween(0);
        _spine.Alpha = 1f;

        _shadowColorAnimation.InitTween(0);
        _shadow.color = ShadowColor;

        _scaleAnimation.InitTween(0);
        _bodyTransform.localScale = Vector3.one * DefaultScale;

        _positionOffsetAnimation.InitTween(0);
        _positionXAnimation.InitTween(0);
        _positionYAnimation.InitTween(0);
        _positionZAnimation.InitTween(0);

        _rotationOffsetAnimation.InitTween(0);

        _billboard.PositionOffset = Vector3.zero;
        _billboard.RotationPivot = Vector3.zero;
        _billboard.RotationOffset = Quaternion.identity;
    }

    /// <summary>
    /// Cancels any running colour tween first. Otherwise the next Update would overwrite the colour
    /// set here.
    /// </summary>
    public void SetColor(Color c)
    {
        _colorAnimation.InitTween(0);
        _spine.Color = c;
    }

    /// <summary>
    /// The start colour is read when the call is made, so a SetColor just before it sets the colour
    /// the fade starts from. A positive delay adds a hold part that keeps the current colour. Zero
    /// or a negative delay fades at once.
    /// </summary>
    public void SetColorTransition(Color c, float duration, float delay = 0f)
    {
        var i = 0;
        if(delay > 0)
        {
            _colorAnimation.SetTween(i, _spine.Color, _spine.Color, delay, Linear.EaseNone);
            i++;
        }

        _colorAnimation.SetTween(i, _spine.Color, c, duration, Expo.EaseOut);
        i++;

        _colorAnimation.InitTween(i);
    }

    /// <summary>
    /// Same pattern for alpha: an optional hold part, then a fade from the current alpha to a. The
    /// fade uses Expo.EaseOut unless another ease is given.
    /// </summary>
    public void SetAlphaTransition(float a, float duration, float delay = 0f, TweenDelegate.EaseFunc ease = null)
    {
        var i = 0;
        if(delay > 0)
        {
            _alphaAnimation.SetTween(i, _spine.Alpha, _spine.Alpha, delay, Linear.EaseNone);
            i++;
        }

        _alphaAnimation.SetTween(i, _spine.Alpha, a, duration, ease ?? Expo.EaseOut);
        i++;

        _alphaAnimation.InitTween(i);
    }

    /// <summary>
    /// Same pattern for the shadow colour, starting from the shadow's colour when the call is made.
    /// </summary>
    private void SetShadowColorTransition(Color c, float duration, float delay = 0)
    {
        var i = 0;
        if(delay > 0)
        {
            _shadowColorAnimation.SetTween(i, _shadow.color, _shadow.color, delay, Linear.EaseNone);
            i++;
        }

        _shadowColorAnimation.SetTween(i, _shadow.color, c, duration, Expo.EaseOut);
        i++;

        _shadowColorAnimation.InitTween(i);
    }
}
