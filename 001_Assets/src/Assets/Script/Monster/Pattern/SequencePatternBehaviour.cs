/*
 * Runs a monster's attack loop as a coroutine that walks a described sequence of pattern items.
 * Each item plays an animation and runs its named actions and per-item sub-actions for a set
 * duration, then a next item is chosen. Per-item state keeps remaining use counts and cooldown
 * timers. The next index is drawn at random from candidates that still have uses and are off
 * cooldown, falling back to wider sets when none qualify. An item can end early on a cancel
 * condition or during a party faint window, and after each item the HP ratio may switch to a new
 * phase. OnSpawned must run before Process so the index marker, counts and faint subscription
 * exist.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GameCommon.Data;

public class SequencePatternBehaviour : MonsterPatternBehaviour
{
	/// <summary>
	/// Current position in the sequence and how many more runs that item gets before a next pattern
	/// is chosen; Index stays fixed while IterationCount is decremented in place.
	/// </summary>
	public class IndexMarker
	{
		public int Index { get; private set;}

		public int IterationCount { get; set;}

		public IndexMarker(int index, int count)
		{
			this.Index = index;
			this.IterationCount = count;
		}
	}

    private readonly SequencePattern _desc;
    private readonly Dictionary<string, MonsterActionBehaviour> _actions;

	/// <summary>
	/// Started by the party faint event with the faint duration; while it is active, an item with a
	/// FaintPattern ends early and jumps to that pattern.
	/// </summary>
	private readonly ActiveTimer _faintTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

	/// <summary>
	/// Index into _desc.Phases of the phase last entered; CheckPhaseCondition switches only when
	/// the matched phase differs from it.
	/// </summary>
	private int _phaseIdx;
	private IndexMarker _indexMarker;
	/// <summary>
	/// One state per item, aligned by index with _desc.Sequence.
	/// </summary>
	private readonly SequencePatternItemState[] _patternItemStates;

    public SequencePatternBehaviour(GameMonster monster, SequencePattern desc, Dictionary<string, MonsterActionBehaviour> actions) : base(monster)
    {
        this._desc = desc;
        this._actions = actions;
		this._patternItemStates = new SequencePatternItemState[_desc.Sequence.Length];
		for (int i = 0; i < _desc.Sequence.Length; i++)
		{
			_patternItemStates[i] = new SequencePatternItemState();
			SequencePatternItem pattern = _desc.Sequence[i];
			// Only items with a cooldown get a timer; GetValidNextPattern treats a null timer as
			// never cooling down.
			if (pattern.CoolDown != null)
			{
				_patternItemStates[i].CoolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
			}
			// Sub-actions are built once per item here and run alongside the item's named actions
			// in ProcessActionBehaviour.
			if (pattern.Texts != null && pattern.Texts.Length > 0)
			{
				var action = new BalloonTextAction { Patterns = pattern.Texts, Name = "BalloonText" + i};
				MonsterActionBehaviour ballonAction = new BalloonTextActionBehaviour(Monster, action);
				_patternItemStates[i].SubActions.Add(ballonAction);
			}
			if (pattern.Warning != null)
			{
				// This renames the Warning object held by the description itself, so its name
				// carries the item index, e.g. Warning3.
				pattern.Warning.Name = "Warning" + i;
                WarningSplashActionBehaviour warnAction = new WarningSplashActionBehaviour(Monster, pattern.Warning);
				_patternItemStates[i].SubActions.Add(warnAction);
			}
		}
    }

	public override void OnSpawned()
	{
		PartyController party = Monster.Controller.Party;
		party.OnCharacterFaintEvent += OnCharacterFaint;
		_phaseIdx = 0;
		// Starts at the first phase's pattern when phases exist, otherwise at item 0, so Phases,
		// when present, needs at least one entry.
		_indexMarker = CreateIndexMarker(_desc.Phases != null ? _desc.Phases[0].Pattern :0);
		for (int i = 0; i < _desc.Sequence.Length; i++)
		{
			SequencePatternItem pattern = _desc.Sequence[i];
			// Refills the remaining use count to MaxCount on every spawn; items without MaxCount
			// keep their current Counts.
			if (pattern.MaxCount != null)
			{
				_patternItemStates[i].Counts = pattern.MaxCount.Value;
			}
			if (pattern.CoolDown != null)
			{
				_patternItemStates[i].CoolDownTimer.Stop();
			}
		}
		// Clears any faint window left over from a previous life.
		_faintTimer.Stop();
	}

	public override void OnDespawned()
	{
		PartyController party = Monster.Controller.Party;
		// Balances the subscription made in OnSpawned so a despawned monster stops receiving faint
		// events.
		party.OnCharacterFaintEvent -= OnCharacterFaint;
		foreach (var actionBehaviour in _actions.Values)
		{
			actionBehaviour.OnDespawned();
		}
	}

    public override IEnumerator Process()
    {
		yield return CoroutineUtil.WaitForFixedUpdate;
        while (Go.activeSelf)
        {
            // While the monster cannot act, the loop idles one fixed step at a time without
            // advancing the sequence.
            if (!Monster.CanAction())
            {
                yield return CoroutineUtil.WaitForFixedUpdate;
                continue;
            }
			SequencePatternItem pattern = _desc.Sequence[_indexMarker.Index];
			var subActions = _patternItemStates[_indexMarker.Index].SubActions;
			float pauseTime = pattern.AnimationTimePause != null ? pattern.AnimationTimePause.Delay : 0f;
			float pauseDuration = pattern.AnimationTimePause != null ? pattern.AnimationTimePause.Duration : 0f;
			Animator.PlayAnimation(pattern.Animation, true, pattern.AnimationTimeScale, pattern.AnimationTimeSkip, pauseTime, pauseDuration);
			// Runs the item until its duration ends or it stops early; ProcessActionBehaviour also
			// moves _indexMarker to whatever runs next.
			yield return Monster.StartCoroutine(ProcessActionBehaviour(subActions));

			DoActions(pattern.Actions, a => a.OnStop());
			Spine.TrackEntry currentState = Animator.GetCurrentAnimationState();
			// Stops the animation only when the current track is still this item's animation and
			// it loops; a different or non-looping current animation is left alone.
			if (currentState != null && currentState.Animation.Name == pattern.Animation && currentState.Loop)
			{
				Animator.StopAnimation();
			}
			foreach (var subAction in subActions)
			{
				subAction.OnStop();
			}
			// A phase change overrides the index chosen in ProcessActionBehaviour and notifies
			// every action.
			if (CheckPhaseCondition())
				OnPhaseChanged();
			yield return CoroutineUtil.WaitForFixedUpdate;
        }
    }

	private IEnumerator ProcessActionBehaviour(List<MonsterActionBehaviour> subActions)
	{
		// The use count and cooldown are charged when the item starts, so an item cancelled early
		// has still used them up.
		DecreasePatternCount(_indexMarker.Index);
		ActivatePatternCoolDown(_indexMarker.Index);
		SequencePatternItem pattern = _desc.Sequence[_indexMarker.Index];

		DoActions(pattern.Actions, a => a.OnExecute());

		foreach (var subaction in subActions)
		{
			subaction.OnExecute();
		}

		// E.g. Duration 2 with SoundDelay 0.5: updates run each fixed step for about 2 seconds,
		// and the sound plays on the first step after the sound timer runs out.
		ActiveTimer durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, pattern.Duration);
		ActiveTimer soundTimer = string.IsNullOrEmpty(pattern.Sound) ? null : new ActiveTimer(TimerUpdateType.FixedUpdate, pattern.SoundDelay);
		while (durationTimer.Active)
		{
			DoActions(pattern.Actions, a => a.OnUpdate());
			foreach (var subaction in subActions)
			{
				subaction.OnUpdate();
			}
			if (soundTimer != null && !soundTimer.Active)
			{
				CommonUtil.PlayAudio(pattern.Sound);
				soundTimer = null;
			}
			yield return CoroutineUtil.WaitForFixedUpdate;
			// The check comes after the wait, so each item gets at least one update; on a stop the
			// next index has already been set by CheckStopCondition and IterationCount is not
			// touched.
			if (CheckStopCondition(pattern))
			{
				yield break;
			}
		}

		// With IterationCount 3 the same item runs three times: the first two passes drop the
		// count to 2 and 1 and keep the index, and the third picks a new item.
		if (_indexMarker.IterationCount > 1)
		{
			_indexMarker.IterationCount--;
			yield break;
		}
		_indexMarker = CreateIndexMarker(GetValidNextPattern(pattern.NextPatterns));
	}

	/// <summary>
	/// Applies doAction to each named action in order; a name missing from _actions ends the loop,
	/// so names after it are skipped.
	/// </summary>
	private void DoActions(IEnumerable<string> nameList, System.Action<MonsterActionBehaviour> doAction)
	{
		foreach (var patternAction in nameList)
		{
			MonsterActionBehaviour actionBehaviour;
			bool result = _actions.TryGetValue(patternAction, out actionBehaviour);
			if (!result)
			{
				return;
			}
			doAction(actionBehaviour);
		}
	}

	/// <summary>
	/// so many actions, just some actions are returned true, this method will be return true.
	/// </summary>
	/// <returns><c>true</c>, if return action was done, <c>false</c> otherwise.</returns>
	/// <param name="nameList">Name list.</param>
	/// <param name="doReturnAction">Do return action.</param>
	private bool DoReturnActions(IEnumerable<string> nameList, System.Func<MonsterActionBehaviour, bool> doReturnAction)
	{
		foreach (var patternAction in nameList)
		{
			MonsterActionBehaviour actionBehaviour;
			bool tfGetDictionaryValueResult = _actions.TryGetValue(patternAction, out actionBehaviour);
			if (!tfGetDictionaryValueResult)
			{
				return true;
			}
			if (doReturnAction(actionBehaviour))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when the running item must end now and, in most cases, resets _indexMarker to
	/// the item to run next.
	/// </summary>
	private bool CheckStopCondition(SequencePatternItem pattern)
	{
		// 공격 취소 조건
		bool isCancelState = (!Monster.CanAction() || DoReturnActions(pattern.Actions, a => a.IsCancelState()));
		if (isCancelState)
		{
			if (Monster.Controller.ResultState == false) 
			{// 승리 연출 중에 스턴이나 슬립으로 변할 때 비어있는 공격 패턴을 실행시키지 않기 위함
				// Falls back to NextPatterns when the item defines no CancelPatterns.
				int[] cancelPatterns = pattern.CancelPatterns ?? pattern.NextPatterns;
				_indexMarker = CreateIndexMarker(GetValidNextPattern(cancelPatterns));
				// The boss callback fires only for explicit CancelPatterns on a boss that is not
				// dead.
				if (Monster.IsBoss
					&& Monster.BasicState != GameMonster.BasicStateType.Dead
					&& pattern.CancelPatterns != null)
				{
					Monster.Controller.OnBossActionCanceled(Monster);
				}
			}
			return true;
		}

		// 기절 조건
		if (pattern.FaintPattern != null && _faintTimer.Active && IsValidPattern(pattern.FaintPattern.Value))
		{
			// Consuming the window means one faint triggers the faint pattern once; if that
			// pattern has no uses left, the window stays open for later items.
			_faintTimer.Stop();
			_indexMarker = CreateIndexMarker(pattern.FaintPattern.Value);
			return true;
		}
		return false;
	}

	private bool CheckPhaseCondition()
	{
		if (_desc.Phases == null)
			return false;
		// The HP values are cast to float so the ratio is fractional, and HpPercent is compared on
		// that same scale; phases are scanned in order and the first met threshold wins, e.g.
		// thresholds 1.0, 0.5, 0 with HP 40 of 100 (0.4) match the third phase.
		float hpRate = (float)Monster.Hp / (float)Monster.MaxHp;
		for(int i = 0; i < _desc.Phases.Length; ++i)
		{
			SequencePhaseItem phase = _desc.Phases[i];
			if (hpRate >= phase.HpPercent)
			{
				// When the first met phase is the current one, later phases are not considered.
				if (i == _phaseIdx)
					return false;

				// A phase whose start pattern has no uses left is not entered; _phaseIdx stays
				// unchanged, so the check repeats after later items.
				if (!IsValidPattern(phase.Pattern))
				{
					return false;
				}
				_phaseIdx = i;
				_indexMarker = CreateIndexMarker(phase.Pattern);
				return true;
			}
		}

		return false;
	}

	private void OnPhaseChanged()
	{
		foreach (MonsterActionBehaviour actionBehaviour in _actions.Values)
		{
			actionBehaviour.OnPhaseChanged();
		}
	}

	private void OnCharacterFaint(float duration)
	{
		// Each faint starts the window with that faint's duration.
		_faintTimer.Start(duration);
	}

	private void DecreasePatternCount(int index)
	{
		// A negative count is never decremented and stays valid in IsValidPattern, so it acts as
		// unlimited; zero stays at zero.
		if (_patternItemStates[index].Counts <= 0)
		{
			return;
		}
		_patternItemStates[index].Counts--;
	}

	private void ActivatePatternCoolDown(int index)
	{
		var activeTimer = _patternItemStates[index].CoolDownTimer;
		if (activeTimer == null)
		{
			return;
		}
		if (_desc.Sequence[index].CoolDown == null)
		{
			return;
		}
		activeTimer.Start(_desc.Sequence[index].CoolDown.Value);
	}

	private bool IsValidPattern(int index)
	{
		// Any nonzero count is usable: positive counts still have uses, negative ones never run
		// out.
		return (_patternItemStates[index].Counts > 0) || (_patternItemStates[index].Counts < 0);
	}

	/// <summary>
	/// Narrows the candidates twice with fallbacks: first to patterns with uses left (or all
	/// candidates if none), then to those off cooldown (or the previous set if all are cooling).
	/// E.g. candidates 2, 4, 5 with 4 used up and 5 cooling return 2; if 2 were also cooling, 2 or
	/// 5 is drawn at random.
	/// </summary>
	private int GetValidNextPattern(int[] candidates)
	{
		int[] validPatterns = candidates.Where(IsValidPattern).ToArray();
		validPatterns = validPatterns.Any() ? validPatterns : candidates;
		int[] nonCoolDownPattern = validPatterns.Where(i =>
		{
			var activeTimer = _patternItemStates[i].CoolDownTimer;
			if (activeTimer == null)
			{
				return true;
			}
			return !activeTimer.Active;
		})
		.ToArray();

		// Unity's integer Random.Range excludes the upper bound, so every index of the chosen
		// array can be drawn.
		return nonCoolDownPattern.Any() ? nonCoolDownPattern[Random.Range(0, nonCoolDownPattern.Length)] : validPatterns[Random.Range(0, validPatterns.Count())];
	}

	private IndexMarker CreateIndexMarker(int index)
	{
		// Each new marker starts with the item's full IterationCount.
		return new IndexMarker(index, _desc.Sequence[index].IterationCount);
	}
}
