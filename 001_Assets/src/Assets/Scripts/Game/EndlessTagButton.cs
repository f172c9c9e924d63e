/*
 * Drives one team slot button in endless mode. Init binds the button to a team index, shows the
 * team number and an element-based frame, and loads the leader's icon in a coroutine. A click
 * forwards the index to the callback unless the slot has no index or is cooling down. SetCoolDown
 * starts a timer and a coroutine that updates a countdown label and gauge every frame. When the
 * timer ends, the coroutine replays the highlight tween and spawns a charge particle under the
 * button. SetRecommend shows a marker when the leader's element matches the one derived from the
 * given element.
 */
using System.Collections;
using GameCommon.Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using PathologicalGames;
using TemplateTable;
using UnityEngine;

public class EndlessTagButton : MonoBehaviour
{
	private EndlessTagButtonAccessor _accessor;

	/// <summary>
	/// -1 means no team is bound; OnButtonClick ignores clicks until Init sets an index.
	/// </summary>
	private int _index = -1;
	private ActiveTimer _coolDownTimer;

	private System.Action<int> _callback;

	private IHOTweenComponent _activeTweener;

	protected void Awake()
	{
		_accessor = GetComponent<EndlessTagButtonAccessor>();
		_coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
		// The highlight starts invisible and is only animated when a cooldown ends.
		_accessor.Active.alpha = 0;

		// Fades the highlight alpha to 1 over 0.3 s with a yoyo loop; its completion deactivates
		// the highlight object.
		_activeTweener = TweenUtility.TweenTo(_accessor.Active,
			"alpha", 1, 0.3f,
			updateType: UnityTweenUpdate.Update,
			easeType: EaseType.Linear,
			loopType: LoopType.Yoyo,
			onComplete: new TweenDelegate.TweenCallback(() =>
			{
				_accessor.Active.gameObject.SetActive(false);
			}));
	}

	public void Init(int index, System.Action<int> tagStartCallback)
	{
		_index = index;
		
		// The first member of the team supplies both the icon and the element.
		int id = G.GameContext.EndlessModeTeams[index][0].CharacterId;
		var data = Character.Table[id];

		_callback = tagStartCallback;
		var teamId = (byte) G.GameContext.EndlessModeTeams[index].TeamId;
		_accessor.TeamNumber.text = GameRule.Data.GetTeamNumber(teamId).ToString();
		// The sprite name is built from the element's numeric value; element 2 gives "Btn_Team_2".
		_accessor.Frame.spriteName = string.Format("Btn_Team_{0}", (int)data.Element);

		StartCoroutine(ProcessLoadIcon(id));

		SetCoolDownUiVisible(false);
	}

	public void SetEmpty()
	{
		_accessor.TeamNumber.text = string.Empty;
		_accessor.Frame.spriteName = string.Empty;
		_accessor.Use.gameObject.SetActive(false);
		_accessor.Recommendation.gameObject.SetActive(false);
		_accessor.CharacterIcon.mainTexture = null;

		SetCoolDownUiVisible(false);
	}

	public IEnumerator ProcessLoadIcon(int characterId)
	{
		var argument = new ResourceRequest<Texture2D>{Id = characterId};
		yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterIcon(argument));
		// The texture is read from the request object after the loading coroutine has finished.
		_accessor.CharacterIcon.mainTexture = argument.Result;
	}

	public void OnButtonClick()
	{
		if (_index == -1)
			return;

		if (_coolDownTimer.Active)
			return;
		
		if (_callback != null)
			_callback(_index);
	}

	public void SetUse(bool visible)
	{
		_accessor.Use.gameObject.SetActive(visible);
	}

	public void SetCoolDown(float time)
	{
		// Only a longer cooldown replaces the running one; with 5 s remaining, a request for 3 s
		// is ignored.
		if (_coolDownTimer.RemainTime >= time)
			return;

		_coolDownTimer.Start(time);

		StartCoroutine(ProcessCoolDown());
	}

	public void SetRecommend(CharacterElement element)
	{
		// The marker is hidden first, so each early return below leaves it off. Holy and Dark
		// leaders are never recommended.
		_accessor.Recommendation.gameObject.SetActive(false);

		var character = Character.Table[G.GameContext.EndlessModeTeams[_index][0].CharacterId];
		if (character.Element == CharacterElement.Holy
		    || character.Element == CharacterElement.Dark)
		{
			return;
		}
		if (element.GetDestructiveElement() != character.Element)
		{
			return;
		}

		_accessor.Recommendation.gameObject.SetActive(true);
	}

	private IEnumerator ProcessCoolDown()
	{
		// Any running highlight tween is finished before the countdown UI is shown.
		if (_activeTweener.isComplete == false)
		{
			_activeTweener.Complete();
		}
		SetCoolDownUiVisible(true);

		// CeilToInt shows 2.3 s as 3, and the label text is only rewritten when that whole second
		// changes.
		int prevRemainTime = Mathf.CeilToInt(_coolDownTimer.RemainTime);
		_accessor.CoolDownLabel.text = prevRemainTime.ToString();

		while (_coolDownTimer.Active)
		{
			int currentRemainTime = Mathf.CeilToInt(_coolDownTimer.RemainTime);

			if (prevRemainTime != currentRemainTime)
			{
				_accessor.CoolDownLabel.text = currentRemainTime.ToString();
				prevRemainTime = currentRemainTime;
			}

			// The gauge drains from 1 toward 0 as the remaining time falls.
			_accessor.CoolDownGauge.fillAmount = _coolDownTimer.RemainTime / _coolDownTimer.DurationTime;

			yield return null;
		}

		if (_activeTweener.isComplete == false)
		{
			_activeTweener.Complete();
		}
		// Restart replays the highlight fade once the cooldown is over.
		_activeTweener.Restart();

		SetCoolDownUiVisible(false);

		// effect
		var pool = PoolManager.Pools["Particle"];
		var prefab = pool.prefabs["Square_UI_SKill_Charge"];
		// The effect is spawned on the "NGUI" layer at the origin, then reparented under the
		// button at the prefab's local offset; the null check covers a failed spawn.
		var eff = ParticleUtil.Spawn(ParticleCategory.Skill, prefab.GetComponent<ParticleSystem>(), Vector3.zero, Quaternion.identity, "NGUI");


		if (eff != null)
		{
			eff.transform.parent = transform;
			eff.transform.localPosition = prefab.transform.localPosition;
			eff.transform.rotation = Quaternion.identity;
			eff.transform.localScale = Vector3.one;

			SetEffectRenderQueue(eff);
		}
	}

	/// <summary>
	/// Team Number Label의 RenderQueue에 따라 ParticleRenderer의 RenderQueue도 변경
	/// </summary>
	public void SetEffectRenderQueue(ParticleSystem eff)
	{
		// Effects without a RenderQueueModifier are left unchanged.
		var renderQueueModifier = eff.GetComponent<RenderQueueModifier>();

		if (renderQueueModifier != null)
		{
			renderQueueModifier.Target = _accessor.TeamNumber;
		}
	}

	private void SetCoolDownUiVisible(bool visible)
	{
		if (visible)
		{
			_accessor.CoolDownGauge.gameObject.SetActive(true);
			_accessor.CoolDownLabel.gameObject.SetActive(true);
		}
		else
		{
			_accessor.CoolDownGauge.gameObject.SetActive(false);
			_accessor.CoolDownLabel.gameObject.SetActive(false);
		}
	}
}
