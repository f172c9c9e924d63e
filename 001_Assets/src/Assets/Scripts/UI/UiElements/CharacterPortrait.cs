/*
 * Displays a character's front Spine model on a UISpine and drives its idle loop. Setting
 * CharacterId loads immediately. SetCharacterAsync instead books a load frame from a shared static
 * counter, so portraits requested in the same frame load one per frame, and Update starts each
 * load when its frame arrives. ProcessLoad throws away a model whose id no longer matches
 * CharacterId. PlayAnimation plays one animation and, when it ends, hands over to the Idle and
 * Idle2 cycle. _animationId and the captured character id keep stale end callbacks from acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Spine;

public class CharacterPortrait : MonoBehaviour
{
    private int _characterId;
    private UISpine _spine;
    private int _pendingLoadFrame;
    private int _animationId;
    private Action<CharacterPortrait> _pendingLoadEnded;
    /// <summary>
    /// The next free load frame, shared by all portraits. Three requests in frame 100 get frames
    /// 100, 101 and 102.
    /// </summary>
    private static int s_frameCount;
    public float Scale;

    public int CharacterId
    {
        get
        {
            return _characterId;
        }
        set
        {
            _characterId = value;

            // A positive id loads now and cancels any pending async load. Zero or less clears the
            // model.
            if (_characterId > 0)
            {
                Load();
                _pendingLoadFrame = 0;
            }
            else
            {
                Spine.SetData(null);
                _pendingLoadFrame = 0;
            }
        }
    }

	public UISpine Spine
	{
        get
        {
            // The UISpine component is found or added on first use.
            if (_spine == null)
            {
                _spine = gameObject.GetComponent<UISpine>();
                if (_spine == null)
                {
                    _spine = gameObject.AddComponent<UISpine>();
                }
            }
            return _spine;
		}
	}

    protected void Update()
    {
        if (_pendingLoadFrame != 0 && _pendingLoadFrame <= Time.frameCount)
        {
            _pendingLoadFrame = 0;
            Load(_pendingLoadEnded);
        }
    }

    protected void Load(Action<CharacterPortrait> callback = null)
    {
        StartCoroutine(ProcessLoad(callback));
    }

    private IEnumerator ProcessLoad(Action<CharacterPortrait> callback)
    {
        var arg = new ResourceRequest<SkeletonDataAsset>
        {
            Id = _characterId,
        };

        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(arg));
        var model = arg.Result;

        // The result is discarded, without calling the callback, if the id changed during the load
        // or no model came back.
        if (model == null || (int)arg.Id != CharacterId)
            yield break;

        var cd = Character.Table.TryGet(_characterId);
        Spine.animationName = string.Empty;
        Spine.SetData(model);
        // The scale is the table's FrontScale times Scale. An id missing from the table uses Scale
        // alone.
        Spine.scale = cd != null ? cd.FrontScale * Scale : Scale;
        Spine.loop = true;

        SkeletonData spineData = model.GetSkeletonData(true);
        if (spineData == null)
        {
            Spine.Clear();
        }

        if (!ReferenceEquals(callback, null))
            callback(this);
    }

    public void SetCharacterAsync(int characterId, Action<CharacterPortrait> onEnd)
    {
        _characterId = characterId;

        if (_characterId > 0)
        {
            // Max with the current frame keeps the booked frame from falling in the past. The
            // counter then advances so the next request gets the following frame.
            s_frameCount = Math.Max(Time.frameCount, s_frameCount);
            _pendingLoadFrame = s_frameCount;
            _pendingLoadEnded = onEnd;
            s_frameCount += 1;
        }
        else
        {
            Spine.SetData(null);
            _pendingLoadFrame = 0;
            _pendingLoadEnded = null;
        }
    }

	public void PlayAnimation(string animationName, bool playIdleOnEnd = true, bool loop = false)
	{
		// This needs a loaded model, which is why callers run it from the load callback. An
		// unknown animation name does nothing.
		var animation = Spine.skeleton.Data.FindAnimation(animationName);
        if (ReferenceEquals(animation, null))
            return;

        // Bumping the id invalidates end callbacks from earlier PlayAnimation calls.
        ++_animationId;
        var myAnimationId = _animationId;

        Spine.skeleton.SetToSetupPose();
		var effectTrack = Spine.state.SetAnimation(0, animation, loop);
        // Updating with zero time applies the new animation's first pose at once.
        Spine.UpdateSkeleton(0f);

	    if (playIdleOnEnd)
	    {
            var idleAnimation = Spine.skeleton.Data.FindAnimation("Idle");
            if (ReferenceEquals(idleAnimation, null))
                return;

            var myCharacterId = CharacterId;
            effectTrack.End += (demoAnimation, state) =>
            {
                if (myCharacterId != CharacterId)
                    return;

                if (myAnimationId != _animationId)
                    return;

                // StartCoroutine cannot run on an inactive object, so the idle cycle is skipped
                // while the portrait is hidden.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(ControlIdleAnimation_OnEnd(idleAnimation.Duration, myCharacterId, myAnimationId));
            };
	    }
	}

    /// <summary>
    /// Sets Idle to loop, then queues one Idle2 after 2 to 5 Idle lengths; the int Random.Range
    /// excludes its upper bound of 6. A 1.5 s Idle with a count of 3 starts Idle2 after 4.5 s. When
    /// Idle2 ends the cycle repeats. Without an Idle2 animation, Idle simply loops.
    /// </summary>
    void ControlIdleAnimation(float idleDuration, int characterId, int animationId)
    {
        Spine.skeleton.SetToSetupPose();
        Spine.state.SetAnimation(0, "Idle", true);

        var idle2Animation = Spine.skeleton.Data.FindAnimation("Idle2");
        if (ReferenceEquals(idle2Animation, null))
            return;

        Spine.UpdateSkeleton(0f);
        int idleCount = UnityEngine.Random.Range(2, 6);
        var trackEntry = Spine.state.AddAnimation(0, "Idle2", false, idleDuration * idleCount);
        trackEntry.End += (demoAnimation, state) =>
        {
            if (characterId != CharacterId)
                return;

            if (animationId != _animationId)
                return;

            if (gameObject.activeInHierarchy)
                StartCoroutine(ControlIdleAnimation_OnEnd(idleDuration, characterId, animationId));
        };
    }

    IEnumerator ControlIdleAnimation_OnEnd(float idleDuration, int characterId, int animationId)
    {
        // Waits one frame, so the track is replaced outside the End event that triggered it.
        yield return null;
        ControlIdleAnimation(idleDuration, characterId, animationId);
    }
}
