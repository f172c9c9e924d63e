/*
 * Turns game-logic events, delivered through the GameControlListener overrides, into in-game UI
 * feedback on the GameScene: labels, HP bars, splash animations, boss cut scenes, music and camera
 * shakes. The constructor builds all the reusable HOTween tweeners once, with AutoKill(false), so
 * the handlers can later Restart, PlayForward/PlayBackwards or Complete them; the constructor must
 * therefore finish before any callback arrives. Most handlers branch on
 * G.GameContext.StageDesc.Type to choose between the normal widgets and the Horde, Friend and
 * Endless variants and finish calls. HP bars, count labels and number labels are spawned from the
 * "InGamePrefab" pool, and bars and count labels are kept per target Transform so the matching
 * hide call can despawn them. Longer sequences such as the wave splash, the wave skip splash, the
 * boss cut scene and the per-frame boss HP tracking run as coroutines started on the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using Holoville.HOTween;
using UnityEngine;

public class GameControlHandler : GameControlListener
{
	/// <summary>
	/// Length in seconds of each boss hit-flash timer, and the divisor that turns a timer's
	/// remaining time into the hit background alpha (0.25 s left gives alpha 0.5). It is also the
	/// length of the first low-HP warning timer.
	/// </summary>
	private const float HIT_TIMER_LENGTH = 0.5f;

	public GameControlHandler(GameScene scene)
	{
		_healLabelTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
		_gameCountLabels = new Dictionary<Transform, GameCountLabel>();

		// _scene has to be set before the Init calls below, because every one of them reads
		// widgets from the scene.
		_scene = scene;

		// Holds one HP bar per target; OnShowHpBar fills it and OnHideHpBar empties it.
		_gameHpBars = new Dictionary<Transform, GameHpBar>();

		// 코어, 플레이어 초기화
		InitCore();
		// InitPlayer creates _endlessTagTweener only on Endless stages, so the tag handlers depend
		// on this call having run on such a stage.
		InitPlayer();
		InitMonster();

		// 웨이브 UI 애니메이션 준비
		InitWaveInfoTweeners();

		// 전체화면 splash 초기화
		InitSplashTweeners();
	}

	/// <summary>
	/// A single 0..1 float tween drives both panels at once. The boss panel slides from x=384 to 0
	/// and fades in, while the wave panel slides from 0 to -384 and fades out. At Value 0.5, for
	/// example, the boss x is 192, the wave x is -192 and both alphas are 0.5. PlayForward shows
	/// the boss panel and PlayBackwards brings the wave panel back.
	/// </summary>
	private void InitWaveInfoTweeners()
	{
		var waveInfoGameObject = G.GameContext.StageDesc.Type == RegionType.Endless ? _scene.EndlessWaveInfo.gameObject : _scene.WaveInfo.gameObject;
		var bossInfoGameObject = G.GameContext.StageDesc.Type == RegionType.Endless ? _scene.EndlessBossInfo.gameObject : _scene.BossInfo.gameObject;

		var bossInfoTransform = bossInfoGameObject.transform;
		// Vector3 is a struct, so these are copies. The update callback rewrites only x on them
		// and writes them back, which keeps the original y and z.
		var bossInfoPos = bossInfoGameObject.transform.localPosition;
		var bossInfoWidget = bossInfoGameObject.GetComponent<UIWidget>();

		var waveInfoTransform = waveInfoGameObject.transform;
		var waveInfoPos = waveInfoGameObject.transform.localPosition;
		var waveInfoWidget = waveInfoGameObject.GetComponent<UIWidget>();
		var tweenObject = new TweenObject<float>();

		_waveToBossUiChangeTweener = TweenUtility.TweenTo(tweenObject, "Value", 1f, 0.5f, false, 0f, 1, LoopType.Restart, false, EaseType.EaseInBack, true, onUpdate: () =>
		{
			bossInfoPos.x = 384f * (1f - tweenObject.Value);
			bossInfoTransform.localPosition = bossInfoPos;
			bossInfoWidget.alpha = tweenObject.Value;

			waveInfoPos.x = -384f * tweenObject.Value;
			waveInfoTransform.localPosition = waveInfoPos;
			waveInfoWidget.alpha = 1f - tweenObject.Value;
		});
	}

	/// <summary>
	/// Each splash is a reusable sequence. It waits for the length of its Spine animation, fades
	/// the widget alpha to 0 over 0.2 s, and deactivates the object when the fade completes, so the
	/// matching handler only has to Restart it, activate the object and play the animation.
	/// </summary>
	private void InitSplashTweeners()
	{
		{
			// 웨이브 클리어
			_scene.WaveClear.Initialize();
			_waveClearTweener = new Sequence(new SequenceParms().AutoKill(false));
			// The Duration is read straight from the result of FindAnimation, so the skeleton must
			// contain an animation with exactly this name when the handler is built.
			_waveClearTweener.AppendInterval(_scene.WaveClear.Spine.skeleton.Data.FindAnimation("Clear").Duration);
			_waveClearTweener.Append(TweenUtility.TweenTo(_scene.WaveClear.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.WaveClear.gameObject.SetActive(false)));
		}

		{
			// 웨이브 카운트
			_scene.WaveCount.Initialize();
			_waveCountTweener = new Sequence(new SequenceParms().AutoKill(false));
			_waveCountTweener.AppendInterval(_scene.WaveCount.Spine.skeleton.Data.FindAnimation("Wave01").Duration);
			_waveCountTweener.Append(TweenUtility.TweenTo(_scene.WaveCount.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.WaveCount.gameObject.SetActive(false)));
		}

		{
			// 일시적 보상 웨이브 클리어
			_hordeRewardTweener = new Sequence(new SequenceParms().AutoKill(false));
			// The timing comes from the WaveClear skeleton's "Clear" animation, while the fade
			// acts on HordeRewardSplash, so the reward splash disappears together with the
			// wave-clear splash.
			_hordeRewardTweener.AppendInterval(_scene.WaveClear.Spine.skeleton.Data.FindAnimation("Clear").Duration);
			_hordeRewardTweener.Append(TweenUtility.TweenTo(_scene.HordeRewardSplash.GetComponent<UIWidget>(), "alpha", 0f, 0.2f, onComplete: () => _scene.HordeRewardSplash.SetActive(false)));
		}

		{
			// 무한 스킵 연출 
			_scene.WaveSkip.Initialize();
			_waveSkipTweener = new Sequence(new SequenceParms().AutoKill(false));
			// Unlike the clear and count splashes, the skip splash first fades in over 0.2 s, then
			// holds for the "Rush" animation, then fades out.
			_waveSkipTweener.Append(TweenUtility.TweenTo(_scene.WaveSkip.Widget, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true));
			_waveSkipTweener.AppendInterval(_scene.WaveSkip.Spine.skeleton.Data.FindAnimation("Rush").Duration);
			_waveSkipTweener.Append(TweenUtility.TweenTo(_scene.WaveSkip.Widget, "alpha", 0f, 0.2f, false, 0f, 1, LoopType.Restart, true, onComplete: () => _scene.WaveSkip.gameObject.SetActive(false)));
		}
	}

	/// <summary>
	/// Endless stages show their wave progress through EndlessWaveInfo, so only the other stage
	/// types write these two labels.
	/// </summary>
	public override void OnWaveCountUpdate(int current, int total)
	{
		// 대결 스테이지에서는 웨이브 정보를 가릴것이다.
		if (G.GameContext.StageDesc.Type != RegionType.Endless)
		{
			_scene.WaveInfo.CurrentWaveLabel.text = current.ToString();
			_scene.WaveInfo.TotalWaveLabel.text = total.ToString();
		}
	}

	/// <summary>
	/// The same distance goes to the normal Endless wave panel, to the copy inside the boss panel
	/// and to the overtaking notice, so the panel that slides in stays current.
	/// </summary>
	public override void OnGameDistanceUpdate(int distance)
	{
		_scene.EndlessWaveInfo.UpdateDistance(distance);
		_scene.EndlessBossInfo.EndlessWaveInfo.UpdateDistance(distance);
		_scene.EndlessDistanceNotice.UpdateOvertaking(distance);
	}

	public override void OnEndlessNoticeUpdate(int distance, int targetDistance)
	{
		_scene.EndlessDistanceNotice.UpdateNextUser(distance, targetDistance);
	}

	/// <summary>
	/// The tweener is restarted before the object is activated and the animation is played; the
	/// same order is used by every splash handler in this class.
	/// </summary>
	public override void OnWaveChanged(bool skipWave)
	{
		// 웨이브 클리어
		_waveClearTweener.Restart();
		_scene.WaveClear.gameObject.SetActive(true);
		_scene.WaveClear.Play("Clear");
		AudioController.Play("WaveClearAlarm");

		// 보스 UI 애니메이션 숨기기
		_waveToBossUiChangeTweener.PlayBackwards();

		// 일시적 보상 웨이브는 따로
		var stage = G.GameContext.StageDesc;
		if (stage.Type == RegionType.Horde)
		{
			// Looks up the reward at CurrentWaveIndex - 1. The check below is on the upper bound
			// only, so waves beyond the reward list show no reward splash.
			var index = _scene.Controller.WaveManager.CurrentWaveIndex - 1;
			if (index < stage.HordeWaveRewards.Length)
			{
				var goods = stage.HordeWaveRewards[index];
				var productSlot = Utility.FindChildComponent<ProductSlot>(_scene.HordeRewardSplash, "ProductSlot");
				productSlot.Goods = goods;
				// The slot's own count label is hidden because the amount is shown in the separate
				// "Count" label below.
				productSlot.CountLabel.gameObject.SetActive(false);
				var countLabel = Utility.FindChildComponent<UILabel>(_scene.HordeRewardSplash, "Count");
				var count = goods.Value;
				// Zero-padded to at least three digits, so 7 becomes "007" and 1234 stays "1234".
				countLabel.text = count.ToString("000");

				_scene.HordeRewardSplash.SetActive(true);
				_hordeRewardTweener.Restart();
			}
		}
	}

	/// <summary>
	/// Handles a wave start: it shows the wave splash after the background scroll, swaps the
	/// Endless background, and updates the recommended element on the Endless tag buttons.
	/// </summary>
	public override void OnWaveStart(int wave, string backgroundImage, CharacterElement element, int total, float scrollDuration, bool skipWave)
	{
		// 웨이브 팝업
		// 1. 보스 직전 웨이브구간. 일반 스테이지 && 보스 스테이지 한정
		if (wave == total && G.GameContext.StageDesc.BossGrade > 0)
		{
			// 팝업을 보여주지 않는다.
			return;
		}

		var ruleStart = _scene.WaveCount.Spine.skeleton.Data.FindAnimation("Wave01").Duration;
		// The splash is delayed so that it ends together with the scroll. With a 3 s scroll and a
		// 1.2 s "Wave01" animation the delay is 1.8 s; with a 1 s scroll the delay is clamped to
		// 0.
		var ruleEnd = Mathf.Max((scrollDuration - ruleStart), 0f);

		_scene.StartCoroutine(ProcessWaveCountSplash(wave, total, ruleEnd));

		// 배경 변경
		if (wave != 0 && G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.Background.ChangeBackground(backgroundImage, skipWave);
		}

		// 버튼 UI 업데이트
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			foreach (var tagButton in _scene.TagButtonList)
			{
				// The tag button list can contain null slots, and these are skipped.
				if (tagButton == null)
				{
					continue;
				}
				tagButton.SetRecommend(element);
			}
		}
	}

	/// <summary>
	/// Waits out the delay on fixed-update time, then picks and plays the splash animation for the
	/// wave.
	/// </summary>
	private IEnumerator ProcessWaveCountSplash(int wave, int total, float delay)
	{
		// 스크롤이 끝날 때까지 기다림
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(delay));

		var animationCount = 0;
		var animationName = string.Empty;

		// Normal stages use numbered animations. A wave above 4, or the last wave, uses "Wave04",
		// which is labelled as the boss: wave 2 of 5 plays "Wave02", and wave 5 of 7 plays
		// "Wave04".
		if (G.GameContext.StageDesc.Type != RegionType.Horde && G.GameContext.StageDesc.Type != RegionType.Endless)
		{
			// 막보가 1이면 4. 그 후는 있는 만큼의 wave로 표시
			if (wave == total || wave > 4)
			{
				animationCount = 4;
			}
			else
			{
				animationCount = wave;
			}

			animationName = "Wave0" + animationCount;
		}
		else if (!_scene.Controller.WaveManager.IsSkipWave)
		{
			animationName = "Ready"; // 기본적으로 준비하고
		}

		// 둘 다 해당 없으면 애니메이션이 없다.
		if (!string.IsNullOrEmpty(animationName))
		{
			_waveCountTweener.Restart();
			_scene.WaveCount.gameObject.SetActive(true);
			// The dictionary fills named text slots in the animation. When the count is 4 the
			// number slot is blanked and "number4" gets the boss text. "Ready" fills only "text2",
			// and the numbered splashes fill only "text".
			_scene.WaveCount.Play(animationName, new Dictionary<string, string>
			{
				{"number", animationCount == 4 ? string.Empty : animationCount.ToString()},
				{"number4", animationCount == 4 ? Nls.Str("보스") : string.Empty},
				{"text2", animationName == "Ready" ? Nls.Str("전투준비") : string.Empty},
				{"text", animationName != "Ready" ? Nls.Str("웨이브") : string.Empty},
			});
		}
	}

	/// <summary>
	/// Friend stages report Victory here and Defeat from OnCoreDestroyed. Horde and Endless call
	/// the same finish method on both paths, and the remaining types call WinGame.
	/// </summary>
	public override void OnStageClear()
	{
		if (G.GameContext.StageDesc.Type == RegionType.Horde)
		{
			_scene.FinishHordeGame();
		}
		else if (G.GameContext.StageDesc.Type == RegionType.Friend)
		{
			_scene.FinishFriendRaidGame(GameResult.Victory);
		}
		else if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.FinishEndlessGame();
		}
		else
		{
			// 승리
			_scene.WinGame();
		}
	}

	/// <summary>
	/// Only the Endless panels show a per-wave remaining time; both the wave copy and the boss copy
	/// are updated.
	/// </summary>
	public override void OnWaveRemainTimeChanged(int seconds)
	{
		// 대결인 경우에만 사용하는 기능
		if (G.GameContext.StageDesc.Type != RegionType.Endless)
		{
			return;
		}

		_scene.EndlessWaveInfo.UpdateRemainTime(seconds);
		_scene.EndlessBossInfo.EndlessWaveInfo.UpdateRemainTime(seconds);
	}

	public override void LogicPlayTimeUpdated(float time)
	{
	}

	/// <summary>
	/// Keeps one bar per target. The first call spawns a bar and binds UpdateUiPosition to the
	/// target, the offset and the two cameras. Later calls for the same target reuse that bar and
	/// only update the scale, the rate function, the color and the timer, so a changed offset has
	/// no effect after the first call.
	/// </summary>
	public override void OnShowHpBar(Transform target, Func<float> getRateFunc, Color color, ActiveTimer timer, Vector2 scale, Vector2 offset)
	{
		GameHpBar hpBar;
		if (!_gameHpBars.TryGetValue(target, out hpBar))
		{
			var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
			var prefab = pool.prefabs["GameHpBar"];
			hpBar = pool.Spawn(prefab).GetComponent<GameHpBar>();

			var updater = hpBar.GetComponent<UpdateUiPosition>();
			updater.Target = target;
			updater.UiOffset = offset;
			updater.MainCamera = _scene.MidCamera;
			updater.UiCamera = _scene.GameUiCamera;

			_gameHpBars[target] = hpBar;
		}

		// 설정치로 변경
		hpBar.transform.localScale = scale;

		// 목표 대상의 체력 및 보여질 시간
		hpBar.GetRateFunc = getRateFunc;
		hpBar.ProgressBarHighlight.color = color;

		// timer가 null이 아닌 경우에는 시간제한이 있는 경우니까 추가해준다.
		if (timer != null)
		{
			hpBar.Timer = timer;
			// On time-out the bar goes through OnHideHpBar, which also removes its dictionary
			// entry, so the next show for this target spawns a fresh bar.
			hpBar.OnTimeOutFunc = () => OnHideHpBar(target);
		}
	}

	/// <summary>
	/// A target without a bar is ignored. The bar is despawned and then removed from the
	/// dictionary, so a later OnShowHpBar spawns a new one.
	/// </summary>
	public override void OnHideHpBar(Transform target)
	{
		GameHpBar hpBar;
		if (_gameHpBars.TryGetValue(target, out hpBar))
		{
			// 상황에 따라 hp바가 사라질 수 있다. (돌격몬 방어구 파괴 같은 경우에 생긴 hp바를 소멸될 때 없애준다.)
			SpawnPoolUtil.Despawn("InGamePrefab", hpBar.transform);
			_gameHpBars.Remove(target);
		}
	}

	public override void OnBackgroundScrollScaleChanged(float scale)
	{
		_scene.Background.SetScrollScale(scale);
	}

	public override void OnTakenPartyPowerUpItem()
	{
		_scene.UpdatePartyPowerUpInfo();
	}

	public override void OnShowWaveSkipSplash(float duration)
	{
		_scene.StartCoroutine(ProcessShowWaveSkipSplash(duration));
	}

	/// <summary>
	/// Waits WaveSkipSplashDelay on fixed-update time before starting. The duration argument goes
	/// only to the core's skip effect, because the splash length comes from _waveSkipTweener.
	/// </summary>
	private IEnumerator ProcessShowWaveSkipSplash(float duration)
	{
		// n 초 후에 연출 시작
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(G.GameSettings.WaveSkipSplashDelay));
		_waveSkipTweener.Restart();
		_scene.WaveSkip.gameObject.SetActive(true);
		_scene.WaveSkip.Play("Rush");
		_scene.Controller.Core.ShowWaveSkipEffect(duration);
	}

	public override void OnHealDropPointChanged(int point, int maxPoint)
	{
		// The heal-drop counter label is written only in developer mode.
		if (G.DeveloperMode)
		{
			_scene.DevHealDropPointLabel.text = string.Format("{0}/{1}", point, maxPoint);
		}
	}

	/// <summary>
	/// Builds the core HP bar's hit feedback. A paused shake is restarted on each hit. A 0.5 s
	/// HitBg fade, when it completes, restores the white HP text, the normal bar sprite and the
	/// normal icon state, and hides HitBg. OnCoreHit applies the red "hit" look and restarts this
	/// fade, so the look reverts by itself 0.5 s after the last hit.
	/// </summary>
	private void InitCore()
	{
		// 초기화
		_coreHpShakeTweener = HOTween.Shake(_scene.CoreInfo.HpBar.transform, 0.5f, new TweenParms()
			.AutoKill(false)
			.Prop("localPosition", new Vector3(0f, 7.5f, 0f), true), 0.1f, 0.12f);
		// Created paused so the shake plays only when OnCoreHit restarts it.
		_coreHpShakeTweener.Pause();

		
		var barSprite = _scene.CoreInfo.HpBar.foregroundWidget.GetComponent<UISprite>();

		_scene.CoreInfo.HitBg.alpha = 1f;
		_coreHitBgTweener = TweenUtility.TweenTo(_scene.CoreInfo.HitBg, "alpha", 0f, 0.5f, false, 0f, 1, LoopType.Restart, false, EaseType.Linear, true, onComplete: () =>
		{
			_scene.CoreInfo.HpCount.color = new Color32(255, 255, 255, 255);
			_scene.CoreInfo.HpCount.effectColor = new Color32(0, 0, 0, 204);

			// 스프라이트 빨간거를 하얀거로 뺀꺼로 바꿔줌
			barSprite.spriteName = "ProgressBar_TankHP";
			_scene.SetTankHpIconState(GameScene.TankHpIconState.Normal);
			_scene.CoreInfo.HitBg.gameObject.SetActive(false);
		});

		// 탱크 스킬 초기화
		var tankSkill = G.GameContext.Tank.Skill;
		// With no tank skill, the skill icon is hidden and the description is cleared.
		if (tankSkill != null)
		{
			var level = G.GameContext.Tank.GetSkillLevel(G.GameContext.TankLevel);
			_scene.CoreInfo.SkillIcon.gameObject.SetActive(true);
			_scene.CoreInfo.SkillDescription.text = tankSkill.GetDescription(level);
			_scene.SetTankSkillIcon(G.GameContext.TankId);
		}
		else
		{
			_scene.CoreInfo.SkillIcon.gameObject.SetActive(false);
			_scene.CoreInfo.SkillDescription.text = string.Empty;
		}
	}

	/// <summary>
	/// Picks the hit particle, the damage label size, the background hit type and the camera shake
	/// strength from the share of the core's max HP that the hit takes.
	/// </summary>
	public override void OnCoreHit(Transform source, float maxHp, BulletBase bulletSource, Vector3 offset, int damage, int? finalDamage)
	{
		// 총알을 통해 맞았을 경우
		if (bulletSource != null)
		{
			ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Attack_Wall_Hit", source, "Near", false, true);
		}
		else // 닿아서
		{
			var hitPos = source.transform.position;

			// Contact hits spawn the particle at the monster's position with z forced to 25, while
			// bullet hits attach the particle to the source transform.
			hitPos.z = 25f; // 가끔 z가 5로 고정되있는 경우가 있는데.. 그래서 아예 z값을 몬스터 레이어에 따라서 일정하게 컨트롤
			ParticleUtil.Spawn(ParticleCategory.Monster, "Monster_Attack_Wall_Hit", hitPos, Quaternion.identity, "Near", true );
		}

		// 데미지를 보여주거나, 특정 몬스터 BG 애니메이션을 재생
		var showPos = source.position + offset;
		int hitType;
		// The rate uses finalDamage when it is present and the raw damage otherwise. Rates of 0.08
		// and above give hitType 2, rates of 0.03 and above give 1, and anything lower gives 0.
		var dmgRate = (float)(finalDamage ?? damage) / maxHp;
		if (dmgRate >= 0.08f)
		{
			// 보스 타격시에는 숫자를 얌전하게 보여줌
			ShowCoreNumberLabel("CoreDamageLabel", showPos, 2f, 1.4f, new Vector2(125, 125), Color.white, -damage, finalDamage == null ? null : (int?)-finalDamage);
			hitType = 2;
		}
		else if (dmgRate >= 0.03f)
		{
			ShowCoreNumberLabel("CoreDamageLabel", showPos, 1.5f, 1.2f, new Vector2(110, 120), Color.white, -damage, finalDamage == null ? null : (int?)-finalDamage);
			hitType = 1;
		}
		else
		{
			// 타격시 숫자가 더 보이게
			var dmgNumberSize = (float)(finalDamage ?? damage) / maxHp * 1000f;
			ShowCoreNumberLabel("CoreDamageLabel", showPos, 1f + dmgNumberSize / 60f, 0.643f + (dmgNumberSize / 60f), new Vector2(10 + dmgNumberSize * 3.3f + 1f, 10 + dmgNumberSize * 3.3f - 1f), Color.white, -damage, finalDamage == null ? null : (int?)-finalDamage);
			hitType = 0;
		}

		// A finalDamage of 0 shows the invincible hit, and a lower finalDamage shows the defense
		// hit. When finalDamage is null both comparisons are false, so the normal hit with hitType
		// is shown.
		if (finalDamage == 0)
		{
			_scene.Background.ShowCoreInvincibleHit();
		}
		else if (finalDamage < damage)
		{
			_scene.Background.ShowCoreDefenseHit();
		}
		else
		{
			_scene.Background.ShowCoreHit(hitType);
		}

		// 흔들림 연출
		_scene.CamController.PlayHitShake(hitType);
		// The shake and the HitBg fade are restarted on every hit, so repeated hits keep the red
		// look until 0.5 s after the last one.
		_coreHpShakeTweener.Restart();

		_scene.CoreInfo.HpCount.color = new Color32(255, 0, 0, 255);
		_scene.CoreInfo.HpCount.effectColor = new Color32(255, 255, 255, 255);
		_scene.SetTankHpIconState(GameScene.TankHpIconState.Hit);

		// 체력바 빨간걸로, 체력 흰색으로 숫자 표시
		var sprite = _scene.CoreInfo.HpBar.foregroundWidget.GetComponent<UISprite>();
		sprite.spriteName = "ProgressBar_BossHP_4";

		_scene.CoreInfo.HitBg.gameObject.SetActive(true);
		_coreHitBgTweener.Restart();
	}

	/// <summary>
	/// Heals with a duration are merged into a single label while _healLabelTimer runs. A heal of
	/// 30 with a 2 s duration spawns the label and starts the timer; a second heal of 20 inside
	/// those 2 s changes the text to "+50". The timer is not restarted, so the merge window is the
	/// first heal's duration. Heals without a duration always spawn their own 1.5 s label and leave
	/// the running total untouched.
	/// </summary>
	public override void OnCoreHeal(int amount, float? duration)
	{
		if (duration != null)
		{
			// 이전 회복이 끝나진 않았다면, 그 수치를 합쳐 줌

			if (_healLabelTimer.Active)
			{
				_healAccumAmount += amount;
				_healLabel.GetComponent<tk2dTextMesh>().text = "+" + _healAccumAmount;
			}
			else
			{
				_healAccumAmount = amount;
				// Vector3.forward * 30 only sets the projected x. ShowCoreNumberLabel fixes y at
				// -170, so the heal label appears at the core label height.
				_healLabel = ShowCoreNumberLabel("CoreHealLabel", Vector3.forward * 30f, duration.Value, 1f,
					new Vector2(100f, 100f), new Color32(120, 240, 0, 255), amount);
				_healLabelTimer.Start(duration.Value);
			}
		}
		else
		{
			ShowCoreNumberLabel("CoreHealLabel", Vector3.forward * 30f, 1.5f, 1f, new Vector2(100f, 100f), new Color32(120, 240, 0, 255), amount);
		}
		_scene.Background.ShowCoreHeal();
	}

	public override void OnCoreHpChanged(int maxHp, int hp)
	{
		// The text clamps negative HP to 0, while the background and the bar get the raw ratio.
		_scene.Background.OnCoreHpChanged(_scene, hp / (float)maxHp);
		_scene.CoreInfo.HpCount.text = string.Format("{0:D}", Mathf.Max(hp, 0));
		_scene.CoreInfo.HpBar.value = hp / (float)maxHp;
	}

	public override void OnCoreDestroyed()
	{
		// The HitBg fade is completed first, so its restore callback runs now. If it ran later, it
		// would hide HitBg and reset the icon after the Death state set below.
		_coreHitBgTweener.Complete();
		_scene.SetTankHpIconState(GameScene.TankHpIconState.Death);
		_scene.CoreInfo.HitBg.gameObject.SetActive(true);

		// 패배
		if (G.GameContext.StageDesc.Type == RegionType.Horde)
		{
			_scene.FinishHordeGame();
		}
		else if (G.GameContext.StageDesc.Type == RegionType.Friend)
		{
			_scene.FinishFriendRaidGame(GameResult.Defeat);
		}
		else if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.FinishEndlessGame();
		}
		else
		{
			_scene.DefeatGame();
		}
	}

	/// <summary>
	/// Projects the world position through MidCamera's viewport into GameUiCamera space, parents
	/// the pooled label under GameUiRoot, and keeps only the x of the result, with y fixed at -170.
	/// The label is returned so OnCoreHeal can rewrite its text while it is shown.
	/// </summary>
	private CoreNumberLabel ShowCoreNumberLabel(string prefab, Vector3 pos, float duration, float scale, Vector2 moveRange, Color color, int number, int? finalNumber = null)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var uiPos = _scene.GameUiCamera.ViewportToWorldPoint(_scene.MidCamera.WorldToViewportPoint(pos));
		var obj = pool.Spawn(prefab);
		obj.parent = _scene.GameUiRoot;
		obj.localPosition = new Vector3(uiPos.x, -170);
		obj.localScale = Vector3.one;
		var coreNumberLabel = obj.GetComponent<CoreNumberLabel>();
		coreNumberLabel.Init(duration, scale, moveRange, color, number, finalNumber);

		return coreNumberLabel;
	}

	/// <summary>
	/// Builds the monster and boss tweeners: the monster count pop, the counter-attack splash, the
	/// boss balloon fades, the two looping warning tweens and the boss HP shake.
	/// </summary>
	private void InitMonster()
	{
		// 초기화
		var waveInfo = G.GameContext.StageDesc.Type == RegionType.Endless ? _scene.EndlessWaveInfo.MonsterCountLabel : _scene.WaveInfo.MonsterCountLabel;

		var monsterCountTweener = new Sequence(new SequenceParms().AutoKill(false));
		// The pop scales the count label to 1.2 in 0.1 s and back to 1 in 0.1 s;
		// OnMonsterCountUpdated restarts it on every count change.
		monsterCountTweener.Append(TweenUtility.TweenTo(waveInfo.transform, "localScale", Vector3.one * 1.2f, 0.1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo));
		monsterCountTweener.Append(TweenUtility.TweenTo(waveInfo.transform, "localScale", Vector3.one * 1f, 0.1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInExpo));
		_monsterCountLabelTweener = monsterCountTweener;

		_scene.BossCounterAttack.Initialize();
		_bossCounterAttackTweener = new Sequence(new SequenceParms().AutoKill(false));
		_bossCounterAttackTweener.AppendInterval(_scene.BossCounterAttack.Spine.skeleton.Data.FindAnimation("Counterattack").Duration);
		_bossCounterAttackTweener.Append(TweenUtility.TweenTo(_scene.BossCounterAttack.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.BossCounterAttack.gameObject.SetActive(false)));

		// 보스 말풍선
		var balloonWidget = _scene.BossBalloon.GetComponent<UIWidget>();
		balloonWidget.alpha = 0f;
		_balloonShowTweener = TweenUtility.TweenTo(balloonWidget, "alpha", 1f, 0.2f);
		// Each balloon tween is completed at once, so both start in the finished state.
		// OnBalloonEnable and OnBalloonDisable check isComplete on them. The completed disappear
		// tween also leaves the balloon inactive at alpha 0.
		_balloonShowTweener.Complete();

		balloonWidget.alpha = 1f;
		_balloonDisappearTweener = TweenUtility.TweenTo(balloonWidget, "alpha", 0f, 0.2f, onComplete: () => balloonWidget.gameObject.SetActive(false));
		_balloonDisappearTweener.Complete();

		// 보스 경고창
		var bossWarning = _scene.BossWarning;
		var warningIconObject = new TweenObject<int>();
		// Paused, with infinite yoyo loops. The int Value moves between 0 and 1 every 0.2 s, and
		// the step callback swaps the warning sprite at the end of each leg.
		_warningIconTweener = HOTween.To(warningIconObject, 0.2f, new TweenParms()
			.AutoKill(false)
			.Pause(true)
			.Loops(-1, LoopType.Yoyo)
			.Prop("Value", 1)
			.OnStepComplete(() =>
			{
				var index = warningIconObject.Value;
				// Value is 1 after a forward leg and 0 after a backward leg, so the two sprites
				// alternate.
				bossWarning.spriteName = index == 1 ? "Img_Warning_02" : "Img_Warning_01";
			}));

		bossWarning.alpha = 0.1f;
		// The warning alpha pulses between 0.1 and 0.9 with the same 0.2 s yoyo, and it also stays
		// paused until OnWarningEnable.
		_warningAlphaTweener = HOTween.To(bossWarning, 0.2f, new TweenParms()
			.AutoKill(false)
			.Pause(true)
			.Loops(-1, LoopType.Yoyo)
			.Prop("alpha", 0.9f));

		// 보스 HP 흔들기
		var bossInfo = G.GameContext.StageDesc.Type == RegionType.Endless ? _scene.EndlessBossInfo.HpBar : _scene.BossInfo.HpBar;
		_bossHpShakeTweener = HOTween.Shake(bossInfo.transform, 0.5f, new TweenParms()
			.AutoKill(false)
			.Prop("localPosition", new Vector3(0f, 7.5f, 0f), true), 0.1f, 0.12f);
		_bossHpShakeTweener.Pause();
	}

	public override void OnMonsterCountUpdated(int remainCount)
	{
		// 대결 스테이지 몬스터 남은 수 에닝
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.EndlessWaveInfo.UpdateMonsterCount(remainCount);
		}
		else
		{
			// 몬스터 수
			_scene.WaveInfo.MonsterCountLabel.text = remainCount.ToString();
			_monsterCountLabelTweener.Restart();
		}
	}

	public override void OnBossSpawned(GameMonster monster, bool lastWave)
	{
		// The cut scene is shown only for the last wave's boss on a stage whose BossGrade is above
		// 0. Bosses of earlier waves go straight to the HP display.
		var showCutScene = lastWave && G.GameContext.StageDesc.BossGrade > 0;
		_scene.StartCoroutine(ProcessShowBossUi(monster, showCutScene));
		if (lastWave)
		{
			var musicName = G.GameContext.StageDesc.BossGrade > 0 ? "BigBoss_Appearance" : "Boss_Appearance";
			var music = AudioController.PlayMusic(musicName);
			if (music != null)
			{
				// When the appearance track has played to its end, the looping "Boss" track
				// starts. If PlayMusic returned null, no follow-up is set.
				music.completelyPlayedDelegate = x => { AudioController.PlayMusic("Boss"); };
			}
		}
	}

	public override void OnBossDespawned(GameMonster monster)
	{
		// Completing the counter-attack splash runs its fade-out at once, so it does not stay on
		// screen after the boss has gone.
		_bossCounterAttackTweener.Complete();
		// 대결 스테이지에서는 보스 스테이지 전용 애니메이션 없음
		if (G.GameContext.StageDesc.Type != RegionType.Endless)
		{
			_scene.CamController.PlayBossDeathShake();
		}
	}

	/// <summary>
	/// The damage is shown negated, above the monster's TopPosition.
	/// </summary>
	public override void OnBossHit(GameMonster monster, GameObject source, int damage)
	{
		// 몬스터 타격
		ShowDamageLabel(monster.TopPosition, 0.8f, new Vector2(40f, 45f), new Color32(255, 214, 72, 255), -damage);
	}

	public override void OnBossActionCanceled(GameMonster monster)
	{
		// 보스 카운터 애니메이션 재생
		_bossCounterAttackTweener.Restart();
		_scene.BossCounterAttack.gameObject.SetActive(true);
		_scene.BossCounterAttack.Play("Counterattack");
	}

	public override void OnBalloonEnable(string text, MonsterBalloonType type)
	{
		// 먼저 있던 말풍선은 없앰
		if (!_balloonDisappearTweener.isComplete)
		{
			_balloonDisappearTweener.Complete();
		}

		_scene.BossBalloon.gameObject.SetActive(true);
		_scene.BossBalloon.Label.text = text;
		// A balloon type that matches no case keeps the previous background sprite and text style.
		switch (type)
		{
			case MonsterBalloonType.Normal:
				_scene.BossBalloon.Bg.spriteName = "Img_TextBalloon_Normal";
				_scene.BossBalloon.Label.color = new Color32(90, 20, 20, 255);
				_scene.BossBalloon.Label.fontSize = 32;
				break;

			case MonsterBalloonType.Hesitation:
				_scene.BossBalloon.Bg.spriteName = "Img_TextBalloon_Hesitation";
				_scene.BossBalloon.Label.color = new Color32(55, 63, 73, 255);
				_scene.BossBalloon.Label.fontSize = 32;
				break;

			case MonsterBalloonType.Shout:
				_scene.BossBalloon.Bg.spriteName = "Img_TextBalloon_Shout";
				_scene.BossBalloon.Label.color = new Color32(255, 255, 255, 255);
				_scene.BossBalloon.Label.fontSize = 40;
				break;

			case MonsterBalloonType.Think:
				_scene.BossBalloon.Bg.spriteName = "Img_TextBalloon_Think";
				_scene.BossBalloon.Label.color = new Color32(30, 37, 44, 255);
				_scene.BossBalloon.Label.fontSize = 32;
				break;
		}

		_balloonShowTweener.Restart(); // 말풍선 보이기
	}

	/// <summary>
	/// Projects the followed transform into the UI through UICamera.mainCamera, adds the offset in
	/// local space, then clamps the balloon inside a 1280x720 area centered on the origin, inset by
	/// half the background size. A 300-wide background keeps x between -490 and 490. The balloon
	/// does not move while it is inactive.
	/// </summary>
	public override void OnBalloonUpdate(Transform tf, Vector3 offset)
	{
		if (!_scene.BossBalloon.gameObject.activeSelf)
		{
			return;
		}

		var t = _scene.BossBalloon.transform;
		var bg = _scene.BossBalloon.Bg;

		var uiPos = UICamera.mainCamera.ViewportToWorldPoint(_scene.MidCamera.WorldToViewportPoint(tf.position));
		t.position = uiPos;
		var localPos = t.localPosition + offset;
		// NGUI 영역 제한
		localPos.x = Mathf.Clamp(localPos.x, -640f + bg.width * 0.5f, 640f - bg.width * 0.5f);
		localPos.y = Mathf.Clamp(localPos.y, -360f + bg.height * 0.5f, 360f - bg.height * 0.5f);
		localPos.z = 0;
		t.localPosition = localPos;
	}

	public override void OnBalloonDisable()
	{
		// 갑자기 없어질 수는 있을 수 있다. 보이기 애니메이션 중이라면 종료
		if (!_balloonShowTweener.isComplete)
		{
			_balloonShowTweener.Complete();
		}
		_balloonDisappearTweener.Restart();
	}

	public override void OnWarningEnable()
	{
		_scene.BossWarning.gameObject.SetActive(true);
		// The sprite is reset so every warning starts on the same frame before both loops restart.
		_scene.BossWarning.spriteName = "Img_Warning_01";
		_warningIconTweener.Restart();
		_warningAlphaTweener.Restart();
	}

	public override void OnWarningDisable()
	{
		_warningIconTweener.Pause();
		_warningAlphaTweener.Pause();
		_scene.BossWarning.gameObject.SetActive(false);
	}

	/// <summary>
	/// The effect is not tracked by this class. Unlike the HP bar and the count label, it is bound
	/// through TargetOffset rather than UiOffset.
	/// </summary>
	public override void OnShowImageEffect(string spriteName, Transform target, Vector2 offset, float scale)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var prefab = pool.prefabs["GameImageEffect"];
		var imageEffect = pool.Spawn(prefab).GetComponent<GameImageEffect>();
		imageEffect.SetSprite(spriteName, scale);

		var updater = imageEffect.GetComponent<UpdateUiPosition>();
		updater.Target = target;
		updater.TargetOffset = offset;
		updater.MainCamera = _scene.MidCamera;
		updater.UiCamera = _scene.GameUiCamera;
	}

	/// <summary>
	/// Spawns a new label on every call. The dictionary entry for the target is overwritten, and on
	/// time-out the label goes through OnHideCountLabel, which despawns whatever entry the target
	/// holds at that moment.
	/// </summary>
	public override void OnShowCountLabel(Transform target, ActiveTimer timer, Vector2 scale, Vector2 offset)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var prefab = pool.prefabs["GameCountLabel"];
		var countLabel = pool.Spawn(prefab).GetComponent<GameCountLabel>();

		var updater = countLabel.GetComponent<UpdateUiPosition>();
		updater.Target = target;
		updater.UiOffset = offset;
		updater.MainCamera = _scene.MidCamera;
		updater.UiCamera = _scene.GameUiCamera;

		_gameCountLabels[target] = countLabel;

		countLabel.transform.localScale = scale;
		countLabel.Timer = timer;
		countLabel.OnTimeOutFunc = () => OnHideCountLabel(target);
	}

	public override void OnHideCountLabel(Transform target)
	{
		GameCountLabel countLabel;
		if (_gameCountLabels.TryGetValue(target, out countLabel))
		{
			SpawnPoolUtil.Despawn("InGamePrefab", countLabel.transform);
			_gameCountLabels.Remove(target);
		}
	}

	/// <summary>
	/// Unlike ShowCoreNumberLabel, this keeps both the projected x and the projected y, so the
	/// label appears at the monster.
	/// </summary>
	private void ShowDamageLabel(Vector3 pos, float duration, Vector2 moveRange, Color color, int number)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var uiPos = _scene.GameUiCamera.ViewportToWorldPoint(_scene.MidCamera.WorldToViewportPoint(pos));
		var obj = pool.Spawn("DamageLabel");
		obj.parent = _scene.GameUiRoot;
		obj.localPosition = new Vector3(uiPos.x, uiPos.y);
		obj.localScale = Vector3.one;
		var effect = obj.GetComponent<DamageLabel>();
		effect.Init(duration, moveRange, color, number);
	}

	/// <summary>
	/// The boss talk shows only outside dev test mode, on a stage not already cleared, and when the
	/// current wave index is the last one (TotalWaveCount - 1). The cut scene pauses time and
	/// disables buttons itself, so this code pauses only when the talk runs without a cut scene.
	/// After either, SetupGameSpeed and the button re-enable undo the pause. The HP tracker is
	/// started last, without waiting for it.
	/// </summary>
	private IEnumerator ProcessShowBossUi(GameMonster monster, bool showCutScene)
	{
		var showTalk = G.GameContext.DevTestMode == null && !G.GameContext.StageCleared;
		showTalk &= _scene.Controller.WaveManager.CurrentWaveIndex == _scene.Controller.WaveManager.TotalWaveCount - 1;

		if (showCutScene)
		{
			// 보스 컷씬이 보이는 경우
			yield return _scene.StartCoroutine(ProcessShowBossCutScene(monster));
		}

		if (!showCutScene && showTalk)
		{
			// 보스 컷씬은 안나오고, 보스 대사가 나오는 경우
			_scene.EnableMenuButtons(false);
			_scene.EnableSkillButtons(false);
			Time.timeScale = 0;
		}

		if (showTalk)
		{
			// 보스 대사가 있으면 보여준다
			yield return _scene.StartCoroutine(TalkBox.ProcessTalkBox(_scene, TalkSequence.TalkSequenceAppearTime.BossAppear, G.GameContext.StageId));
		}

		if (showCutScene || showTalk)
		{
			// ProcessShowBossCutScene leaves Time.timeScale at 0, so the game speed is restored
			// here for both the cut-scene path and the talk-only path.
			_scene.SetupGameSpeed();

			// 다시 활성화 시켜줌
			_scene.EnableMenuButtons(true);
			_scene.EnableSkillButtons(true);
		}

		// 보스 초기화
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.StartCoroutine(ProcessShowEndlessBossHp(monster));
		}
		else
		{
			_scene.StartCoroutine(ProcessShowBossHp(monster));
		}
	}

	/// <summary>
	/// Prepares the cut scene before it appears: it sizes the background, fills the names, adds
	/// stars, moves parts off screen and loads the boss model.
	/// </summary>
	private IEnumerator ProcessInitBossCutScene(GameMonster monster)
	{
		var cutScene = _scene.BossCutScene;
		var bg = cutScene.Bg;
		var screenHeight = 720f;
		var uiRootScale = cutScene.transform.localScale;
		// Sizes the background to cover 720 units after the cut scene's y scale; with a scale of
		// 0.5 it becomes 1440 high, rounded up.
		var desiredNativeBgHeight = screenHeight / uiRootScale.y;
		bg.height = Mathf.CeilToInt(desiredNativeBgHeight);
		cutScene.Name1Label.text = monster.Descriptor.Name1;
		cutScene.Name2Label.text = monster.Descriptor.Name2;

		// 별 생성
		for (var i = 0; i < G.GameContext.StageDesc.BossGrade; ++i)
		{
			// Adds one star per BossGrade point, spaced 74 apart from x = 0, using the Friend
			// sprite on Friend stages.
			var star = NGUITools.AddChild(cutScene.IconRoot, cutScene.IconTemplate.gameObject);
			star.gameObject.SetActive(true);
			Utility.SetLocalPositionX(star.transform, 74f * i);
			var star2 = star.GetComponent<UISprite>();
			star2.spriteName = G.GameContext.StageDesc.Type == RegionType.Friend ? "BossCutScene_LevelIcon_FriendRaid" : "BossCutScene_LevelIcon_Normal";
		}

		// 등장하기 전 숨기기 위해서 일단 왼쪽 화면 밖으로 MOVE
		var addPos = Vector3.left * 1280f;
		// These same three transforms are later tweened by Vector3.right * 1280 in
		// ProcessShowBossCutScene.
		cutScene.Warning.transform.localPosition += addPos;
		cutScene.NameBg.transform.localPosition += addPos;
		cutScene.TextRoot.transform.localPosition += addPos;

		var panel = cutScene.GetComponent<UIPanel>();
		// The panel starts at alpha 0 so the show coroutine can fade it in.
		panel.alpha = 0f;

		// 스프라이트를 로딩한다
		var arg = new ResourceRequest<SkeletonDataAsset> { Id = monster.Cid };
		yield return _scene.StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(arg));
		// The model is read only after the loading coroutine has finished.
		var frontModel = arg.Result;

		// 캐릭터 초기화
		var spine = cutScene.Model;
		spine.SetData(frontModel);
		var bounds = spine.GetBounds().max;
		// Lowers the model by 70% of its bounds' top, plus a per-monster adjustment, and starts it
		// small at 0.2 so the show coroutine can scale it in.
		Utility.SetLocalPositionY(spine.transform, -bounds.y * 0.7f + monster.Descriptor.BossCutScenePosDelta);
		spine.transform.localScale = Vector3.one * 0.2f;
		spine.loop = true;
		// Time.timeScale is 0 for the whole cut scene, so the model is set to ignore the time
		// scale.
		spine.ignoreTimeScale = true;

		// Idle is set only when the skeleton has it; otherwise the default animation is kept.
		if (spine.skeleton.Data.FindAnimation("Idle") != null)
		{
			spine.animationName = "Idle";
		}
	}

	/// <summary>
	/// Runs with time stopped, so every tween uses realTimeUpdate and every wait uses the
	/// independent time scale. After loading, the panel fades in over 0.2 s, the model scales up
	/// over 0.1 s, the name, warning and text slide in over 0.2 s, a 2 s hold with party input
	/// blocked follows, and then the model zooms to 3 while the panel fades out over 0.2 s. Time
	/// scale and buttons are left for the caller to restore.
	/// </summary>
	private IEnumerator ProcessShowBossCutScene(GameMonster monster)
	{
		// 버튼 비활성화
		_scene.EnableMenuButtons(false);
		_scene.EnableSkillButtons(false);

		// 시간정지
		Time.timeScale = 0.0f;

		var cutScene = _scene.BossCutScene;
		cutScene.gameObject.SetActive(true);

		// 초기화 start
		yield return _scene.StartCoroutine(ProcessInitBossCutScene(monster));
		// 초기화 end

		var panel = cutScene.GetComponent<UIPanel>();
		TweenUtility.TweenTo(panel, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true, realTimeUpdate: true);
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.2f));

		// 회전시키는 효과
		TweenUtility.TweenTo(cutScene.EffectBg.transform, "localRotation", new Vector3(0, 0, -360), 12f, true, 0f, 1, LoopType.Restart, true, realTimeUpdate: true);

		// 몬스터도 등장
		var spine = cutScene.Model;
		var targetScale = Vector3.one * 1.4f;
		if (monster.Descriptor.BossCutSceneScale > 0)
		{
			// A positive per-monster scale multiplies the base 1.4; a scale of 1.5 gives 2.1.
			targetScale *= monster.Descriptor.BossCutSceneScale;
		}
		TweenUtility.TweenTo(spine.transform, "localScale", targetScale, 0.1f, false, 0f, 1, LoopType.Restart, true, realTimeUpdate: true);
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.1f));

		// 등장 후 옆으로 붙어서 커짐
		var addPos = Vector3.right * 1280f;
		TweenUtility.TweenTo(cutScene.NameBg.transform, "localPosition", addPos, 0.2f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo, realTimeUpdate: true);
		TweenUtility.TweenTo(cutScene.Warning.transform, "localPosition", addPos, 0.2f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo, realTimeUpdate: true);
		TweenUtility.TweenTo(cutScene.TextRoot.transform, "localPosition", addPos, 0.2f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo, realTimeUpdate: true);
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.2f));

		// Attack이 있는 경우에만 Attack하고 Idle로 돌아간다. (인간형 보스임)
		if (spine.state != null && spine.skeleton.Data.FindAnimation("Attack") != null)
		{
			spine.state.SetAnimation(0, "Attack", false);
			spine.state.AddAnimation(0, "Idle", true, 0f);
			spine.skeleton.SetToSetupPose();
			spine.UpdateSkeleton(0f);
		}

		// 2초를 진행
		_scene.Controller.Party.SetBlockInput(true);
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(2f));
		_scene.Controller.Party.SetBlockInput(false);

		// 문도 사라짐
		TweenUtility.TweenTo(spine.transform, "localScale", Vector3.one * 3f, 0.2f, false, 0f, 1, LoopType.Restart, true, realTimeUpdate: true);
		TweenUtility.TweenTo(panel, "alpha", 0f, 0.2f, false, 0f, 1, LoopType.Restart, true, realTimeUpdate: true);
		yield return _scene.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.2f));

		cutScene.gameObject.SetActive(false);
	}

	/// <summary>
	/// Updates the boss HP panel once per frame until the monster dies. HP is split into 1 to 3 bar
	/// segments. With MaxHp 3000 and 3 bars each segment is 1000, so Hp 2500 gives hpBarCount 2,
	/// foreground "_3", background "_2" and a bar value of 0.5. Any HP drop starts a 0.5 s hit look
	/// and shakes the bar. Below 20% HP a warning timer keeps firing new hit timers, so the hit
	/// sprite flashes about once a second even without damage.
	/// </summary>
	private IEnumerator ProcessShowBossHp(GameMonster monster)
	{
		_scene.BossInfo.gameObject.SetActive(true);

		var mDesc = Monster.Table[monster.Id];
		_scene.BossInfo.Name.text = mDesc.Name;
		_waveToBossUiChangeTweener.PlayForward();

		// 보스 처음 등장했을 때 흰색으로 뜸
		var hpBar = _scene.BossInfo.HpBar;
		var foreground = hpBar.foregroundWidget.GetComponent<UISprite>();
		var background = hpBar.backgroundWidget.GetComponent<UISprite>();

		var icon = _scene.BossInfo.Icon;
		icon.spriteName = "Icon_BossHP";

		var hitBg = _scene.BossInfo.HitBg;
		hitBg.gameObject.SetActive(false);

		var hpCount = _scene.BossInfo.HpCount;
		hpCount.text = string.Format("{0:#,###0}", monster.Hp);
		hpCount.color = new Color32(255, 255, 255, 255);
		hpCount.effectColor = new Color32(59, 9, 9, 153);
		hpCount.fontSize = 30;

		ObscuredInt prevHp = monster.Hp;
		ActiveTimer hitTimer = null;
		ActiveTimer warningTimer = null;
		// The configured bar count is clamped to 1..3, because the hit sprite uses index 4 and the
		// segment sprites go up to 3 + 1.
		var maxHpBarCount = Mathf.Clamp(G.GameContext.StageDesc.BossHpBarCount, 1, 3);
		while (!monster.IsDead)
		{
			var hpPercent = monster.Hp / (float)monster.MaxHp;

			// 타격 효과
			if (hitTimer != null)
			{
				// When the hit timer runs out, the normal icon, hidden HitBg and white text are
				// restored; while it runs, HitBg fades with the remaining time.
				if (!hitTimer.Active)
				{
					// 다끝났으면 색 바꿔줌
					hitTimer = null;

					// 초기화
					icon.spriteName = "Icon_BossHP";
					hitBg.gameObject.SetActive(false);

					hpCount.color = new Color32(255, 255, 255, 255);
					hpCount.effectColor = new Color32(59, 9, 9, 153);
					hpCount.fontSize = 30;
				}
				else
				{
					var rate = hitTimer.RemainTime / HIT_TIMER_LENGTH;
					hitBg.alpha = rate * 1f;
				}
			}

			// 보스 위험 상태 효과
			if (warningTimer == null && hpPercent <= 0.2f)
			{
				warningTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);
			}
			else if (warningTimer != null && !warningTimer.Active)
			{
				// 타이머 유지
				warningTimer.Start(1f);
				hitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);
			}

			// HP바에 변화가 감지된 경우에만 색 바뀌게
			if (monster.Hp < prevHp)
			{
				hitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);

				// 이미지 바꿔줌
				icon.spriteName = "Icon_BossHP_Hit";
				hitBg.gameObject.SetActive(true);
				hitBg.alpha = 1f;

				hpCount.color = new Color32(255, 0, 0, 255);
				hpCount.effectColor = new Color32(255, 255, 255, 255);
				hpCount.fontSize = 35;

				// 위험한 것도 1초 연장
				if (warningTimer != null)
				{
					warningTimer.Start(1f);
				}

				_bossHpShakeTweener.Restart();
			}

			// hp바에 값 변경이 감지된 경우에만 숫자/ hp바 갱신
			if (prevHp != monster.Hp)
			{
				// 보스 대결스테이지의 경우 체력을 가립니다.
				if (G.GameContext.StageDesc.Type == RegionType.Friend && (monster.MaxHp / 10) > monster.Hp)
				{
					hpCount.text = string.Format("???");
				}
				else
				{
					hpCount.text = string.Format("{0:#,###0}", monster.Hp);
				}
			}

			var hpUnit = (float)monster.MaxHp / maxHpBarCount;
			var hpBarCount = Mathf.FloorToInt(monster.Hp / hpUnit);

			if (hitTimer != null && hitTimer.Active)
			{
				foreground.spriteName = "ProgressBar_BossHP_4";
			}
			else
			{
				foreground.spriteName = "ProgressBar_BossHP_" + (hpBarCount + 1);
			}

			background.spriteName = "ProgressBar_BossHP_" + hpBarCount;
			hpBar.value = (monster.Hp - hpBarCount * hpUnit) / hpUnit;
			// prevHp is updated at the end of each frame, so the next frame compares against the
			// HP shown now.
			prevHp = monster.Hp;

			yield return null;
		}

		// After death the bar is emptied and the dead icon and red "0" are shown. The extra frame
		// yield follows.
		background.spriteName = "ProgressBar_BossHP_0";
		hpBar.value = 0f;
		icon.spriteName = "Icon_BossHP_Death";
		hitBg.gameObject.SetActive(true);
		hitBg.alpha = 1f;

		hpCount.color = new Color32(255, 0, 0, 255);
		hpCount.effectColor = new Color32(255, 255, 255, 255);
		hpCount.text = "0";
		hpCount.fontSize = 35;

		// 마지막 딜 유지되도록 여기서 yield return null hack
		yield return null;
	}

	/// <summary>
	/// Same per-frame loop as ProcessShowBossHp, applied to the Endless boss panel. It does not set
	/// a name or icon sprites and never hides the HP number.
	/// </summary>
	private IEnumerator ProcessShowEndlessBossHp(GameMonster monster)
	{
		_scene.EndlessBossInfo.gameObject.SetActive(true);

		_waveToBossUiChangeTweener.PlayForward();

		// 보스 처음 등장했을 때 흰색으로 뜸
		var hpBar = _scene.EndlessBossInfo.HpBar;
		var foreground = hpBar.foregroundWidget.GetComponent<UISprite>();
		var background = hpBar.backgroundWidget.GetComponent<UISprite>();

		var hitBg = _scene.EndlessBossInfo.HitBg;
		hitBg.gameObject.SetActive(false);

		var hpCount = _scene.EndlessBossInfo.HpCount;
		hpCount.text = string.Format("{0:#,###0}", monster.Hp);
		hpCount.color = new Color32(255, 255, 255, 255);
		hpCount.effectColor = new Color32(59, 9, 9, 153);
		hpCount.fontSize = 30;

		ObscuredInt prevHp = monster.Hp;
		ActiveTimer hitTimer = null;
		ActiveTimer warningTimer = null;
		var maxHpBarCount = Mathf.Clamp(G.GameContext.StageDesc.BossHpBarCount, 1, 3);
		while (!monster.IsDead)
		{
			var hpPercent = monster.Hp / (float)monster.MaxHp;

			// 타격 효과
			if (hitTimer != null)
			{
				if (!hitTimer.Active)
				{
					// 다끝났으면 색 바꿔줌
					hitTimer = null;

					// 초기화
					hitBg.gameObject.SetActive(false);

					hpCount.color = new Color32(255, 255, 255, 255);
					hpCount.effectColor = new Color32(59, 9, 9, 153);
					hpCount.fontSize = 30;
				}
				else
				{
					var rate = hitTimer.RemainTime / HIT_TIMER_LENGTH;
					hitBg.alpha = rate * 1f;
				}
			}

			// 보스 위험 상태 효과
			if (warningTimer == null && hpPercent <= 0.2f)
			{
				warningTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);
			}
			else if (warningTimer != null && !warningTimer.Active)
			{
				// 타이머 유지
				warningTimer.Start(1f);
				hitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);
			}

			// HP바에 변화가 감지된 경우에만 색 바뀌게
			if (monster.Hp < prevHp)
			{
				hitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, HIT_TIMER_LENGTH);

				// 이미지 바꿔줌
				hitBg.gameObject.SetActive(true);
				hitBg.alpha = 1f;

				hpCount.color = new Color32(255, 0, 0, 255);
				hpCount.effectColor = new Color32(255, 255, 255, 255);
				hpCount.fontSize = 35;

				// 위험한 것도 1초 연장
				if (warningTimer != null)
				{
					warningTimer.Start(1f);
				}

				_bossHpShakeTweener.Restart();
			}

			// hp바에 값 변경이 감지된 경우에만 숫자/ hp바 갱신
			if (prevHp != monster.Hp)
			{
				hpCount.text = string.Format("{0:#,###0}", monster.Hp);
			}

			var hpUnit = (float)monster.MaxHp / maxHpBarCount;
			var hpBarCount = Mathf.FloorToInt(monster.Hp / hpUnit);

			if (hitTimer != null && hitTimer.Active)
			{
				foreground.spriteName = "ProgressBar_BossHP_4";
			}
			else
			{
				foreground.spriteName = "ProgressBar_BossHP_" + (hpBarCount + 1);
			}

			background.spriteName = "ProgressBar_BossHP_" + hpBarCount;
			hpBar.value = (monster.Hp - hpBarCount * hpUnit) / hpUnit;
			prevHp = monster.Hp;

			yield return null;
		}

		background.spriteName = "ProgressBar_BossHP_0";
		hpBar.value = 0f;
		hitBg.gameObject.SetActive(true);
		hitBg.alpha = 1f;

		hpCount.color = new Color32(255, 0, 0, 255);
		hpCount.effectColor = new Color32(255, 255, 255, 255);
		hpCount.text = "0";
		hpCount.fontSize = 35;

		// 마지막 딜 유지되도록 여기서 yield return null hack
		yield return null;
	}

	/// <summary>
	/// Builds the reusable player-side splashes. The skill info fades in over 0.2 s, holds 3 s and
	/// fades out; the buff and damage-reduce splashes fade in, hold for their Spine animation and
	/// fade out, and each object is deactivated when its fade ends.
	/// </summary>
	private void InitPlayer()
	{
		{
			// 파티원 스킬 이펙트
			_skillInfoTweener = new Sequence(new SequenceParms().AutoKill(false));
			var skillInfoWidget = _scene.SkillInfo.GetComponent<UIWidget>();
			skillInfoWidget.alpha = 0f;
			_skillInfoTweener.Append(TweenUtility.TweenTo(skillInfoWidget, "alpha", 1f, 0.2f));
			_skillInfoTweener.AppendInterval(3f);
			_skillInfoTweener.Append(TweenUtility.TweenTo(skillInfoWidget, "alpha", 0f, 0.2f, onComplete: () => skillInfoWidget.gameObject.SetActive(false)));
		}

		{
			// 파워업 아이템
			_scene.BuffPowerUp.Initialize();
			_buffPowerUpTweener = new Sequence(new SequenceParms().AutoKill(false));
			_buffPowerUpTweener.Append(TweenUtility.TweenTo(_scene.BuffPowerUp.Widget, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true));
			_buffPowerUpTweener.AppendInterval(_scene.BuffPowerUp.Spine.skeleton.Data.FindAnimation("Powerup").Duration);
			_buffPowerUpTweener.Append(TweenUtility.TweenTo(_scene.BuffPowerUp.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.BuffPowerUp.gameObject.SetActive(false)));
		}

		{
			// 코어회복 아이템
			_scene.BuffCoreHeal.Initialize();
			_buffCoreHealTweener = new Sequence(new SequenceParms().AutoKill(false));
			_buffCoreHealTweener.Append(TweenUtility.TweenTo(_scene.BuffCoreHeal.Widget, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true));
			_buffCoreHealTweener.AppendInterval(_scene.BuffCoreHeal.Spine.skeleton.Data.FindAnimation("Recover").Duration);
			_buffCoreHealTweener.Append(TweenUtility.TweenTo(_scene.BuffCoreHeal.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.BuffCoreHeal.gameObject.SetActive(false)));
		}

		// Endless 팀 변경
		if (G.GameContext.StageDesc.Type == RegionType.Endless)
		{
			_scene.EndlessTag.Initialize();
			_endlessTagTweener = new Sequence(new SequenceParms().AutoKill(false));
			_endlessTagTweener.Append(TweenUtility.TweenTo(_scene.EndlessTag.Widget, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true));
			_endlessTagTweener.AppendInterval(_scene.EndlessTag.Spine.skeleton.Data.FindAnimation("Tag").Duration);
			_endlessTagTweener.Append(TweenUtility.TweenTo(_scene.EndlessTag.Widget, "alpha", 0f, 0.2f, false, 0f, 1, LoopType.Restart, true, onComplete: () => _scene.EndlessTag.gameObject.SetActive(false)));
		}

		{
			// 탱크의 큰 대미지 감소
			_scene.BigDamageReduce.Initialize();
			_bigDamageReduceTweener = new Sequence(new SequenceParms().AutoKill(false));
			_bigDamageReduceTweener.Append(TweenUtility.TweenTo(_scene.BigDamageReduce.Widget, "alpha", 1f, 0.2f, false, 0f, 1, LoopType.Restart, true));
			_bigDamageReduceTweener.AppendInterval(_scene.BigDamageReduce.Spine.skeleton.Data.FindAnimation("animation").Duration);
			_bigDamageReduceTweener.Append(TweenUtility.TweenTo(_scene.BigDamageReduce.Widget, "alpha", 0f, 0.2f, onComplete: () => _scene.BigDamageReduce.gameObject.SetActive(false)));
		}
	}

	public override void OnTagButtonUsed(int index)
	{
		// 팀 버튼이 눌렸을 경우
		_endlessTagTweener.Restart();
		_scene.EndlessTag.gameObject.SetActive(true);
		_scene.EndlessTag.Play("Tag");
	}

	public override void OnTeamTaggedReady(int index)
	{
		_scene.ProcessInitSkillUi();
	}

	/// <summary>
	/// The tag button that was used gets EndlessTagCoolTime and every other non-null button gets
	/// the global cooldown. Only the used slot is not null-checked. The first party character then
	/// shows its tag comment, and its element's tag name and description appear in the skill info
	/// panel, so the party must contain at least one character.
	/// </summary>
	public override void OnTeamTaggedFinish(int index)
	{
		// 이제 버튼은 새 팀 전환용도로 활용
		_scene.TagButtonList[index].SetCoolDown(G.GameSettings.EndlessTagCoolTime);

		for (var i = 0; i < _scene.TagButtonList.Count; i++)
		{
			if (i == index || _scene.TagButtonList[i] == null)
			{
				continue;
			}

			_scene.TagButtonList[i].SetCoolDown(G.GameSettings.EndlessTagGlobalCoolTime);
		}

		_scene.UpdateTagButtons(index);

		// 캐릭터 표시
		var character = _scene.Controller.Party.GetCharacters().First();
		var cDesc = character.Descriptor;

		// 대사 보여줌
		_scene.TagCommentUi.Set(character.CharacterController.transform, cDesc.TagComment);

		// 팀버프 업데이트
		_scene.SkillInfo.gameObject.SetActive(true);
		_scene.SkillInfo.Name.text = cDesc.Element.GetTagName();
		_scene.SkillInfo.Desc.text = cDesc.Element.GetTagDescription();
		_skillInfoTweener.Restart();
	}

	/// <summary>
	/// A missing button or a null callback returns before any binding or cooldown, so such a slot
	/// keeps its previous click handler.
	/// </summary>
	public override void OnSkillInit(int index, UIEventListener.VoidDelegate callback, bool initialCoolDown, float duration = 0f, float maxTime = 0f)
	{
		var skillButton = _scene.SkillButtonUi[index];
		if (skillButton == null)
		{
			return;
		}

		if (callback == null)
		{
			return;
		}

		// 슬롯이 잘못 클릭되었을 경우를 대비해서 기존 버튼을 삭제하고 삽입
		skillButton.gameObject.BindOnClick( callback);
		_scene.SkillButtonUi[index].SetCoolDown(duration, maxTime);
	}

	public override void OnSkillActive( int index, bool enable )
	{
		_scene.SkillButtonUi[index].SetButtonActive(enable);
	}

	/// <summary>
	/// Reads the member from the current Endless team or from the fixed member list. A skill id of
	/// 0 or a missing table entry stops here, before the cut scene, the info panel and the usage
	/// count.
	/// </summary>
	public override void OnSkillUsed(int index)
	{
		var member = G.GameContext.StageDesc.Type == RegionType.Endless
			? G.GameContext.EndlessModeTeams[_scene.Controller.Party.CurrentTeamIndex].Members[index]
			: G.GameContext.Members[index];
		var skillId = member.SkillId;
		if (skillId == 0)
		{
			return;
		}

		var skillDesc = ActiveSkill.Table[skillId];
		if (skillDesc == null)
		{
			return;
		}

		// 현재팀 * 10 + index로 캐싱
		var curTeamIndex = _scene.Controller.Party.CurrentTeamIndex;
		// Each team's cut scenes sit at (team + 1) * 10 + slot: team 0, slot 2 uses 12, and team
		// 1, slot 0 uses 20.
		var skillUseUiIndex = (curTeamIndex + 1) * 10 + index;
		var skillUiCutScene = _scene.SkillUseUi[skillUseUiIndex];

		// 파티원 스킬 눌러졌을 때 보여줄 것
		skillUiCutScene.gameObject.SetActive(true);
		skillUiCutScene.Play();

		// 스킬 조작키 클릭 애니메이션
		var effect = ParticleUtil.Spawn(ParticleCategory.Skill, "Player_Skill_Use", _scene.SkillButtonUi[index].transform, "NGUI", true, true);
		if (effect != null)
		{
			effect.transform.localScale = Vector3.one;
			effect.transform.localPosition = Vector3.zero;
		}

		_scene.SkillInfo.gameObject.SetActive(true);
		_scene.SkillInfo.Name.text = skillDesc.Name;
		_scene.SkillInfo.Desc.text = skillDesc.GetParameterDescription();
		_skillInfoTweener.Restart();

		// 스킬 사용 횟수 저장
		G.GameContext.SkillUsageCount++;
	}

	public override void OnSkillCoolDown(int index, float duration)
	{
		_scene.SkillButtonUi[index].SetCoolDown(duration, 0f);
	}

	public override void OnSkillRecovery(int index, Vector3 pos)
	{
		// A null slot is ignored; otherwise the button is re-enabled through OnSkillActive.
		if(_scene.SkillButtonUi[index] == null)
		{
			return;
		}

		OnSkillActive( index, true );
	}

	public override void OnSkillEffectSet(int index, ParticleSystem eff, Vector3 offset)
	{
		// The particle is reparented under the skill button and reset to the given offset,
		// identity rotation and unit scale, then the button sets its render queue.
		eff.transform.parent = _scene.SkillButtonUi[index].transform;
		eff.transform.localPosition = offset;
		eff.transform.rotation = Quaternion.identity;
		eff.transform.localScale = Vector3.one;
		_scene.SkillButtonUi[index].SetEffectRenderQueue(eff);
	}

	public override void OnSkillHit(Vector3 pos, int damage, int type)
	{
		// 타겟 위치에 데미지를 보여줌.
		switch (type)
		{
			case 1:
				ShowSkillNumberSmallLabel(pos, damage);
				break;

			case 2:
				ShowSkillNumberBigLabel(pos, damage);
				break;
		}
	}

	public override void OnSkillToggled(int index, bool toggled)
	{
		_scene.SkillButtonUi[index].SetIconTexture(toggled);
	}

	public override void OnPowerUpBuffActivated(float duration)
	{
		_buffPowerUpTweener.Restart();
		_scene.BuffPowerUp.gameObject.SetActive(true);
		_scene.BuffPowerUp.Play("Powerup");
	}

	public override void OnCoreHealBuffActivated(float percent)
	{
		_buffCoreHealTweener.Restart();
		_scene.BuffCoreHeal.gameObject.SetActive(true);
		_scene.BuffCoreHeal.Play("Recover");
	}

	public override void OnTankStatActivated(TankStatType type)
	{
		// 탱크 5번째 스킬은 연출이 별도이므로 별도로 처리해준다.
		if (type == TankStatType.ProtectiveBarrier)
		{
			_bigDamageReduceTweener.Restart();
			_scene.BigDamageReduce.gameObject.SetActive(true);
			_scene.BigDamageReduce.Play("animation");
		}
		else
		{
			_scene.TankSkillLabel.Show(type.GetDescription());
		}
	}

	public override void OnInputPressed()
	{
		// In auto play the auto mark is hidden while input is held, and shown again by
		// OnInputReleased.
		if (_scene.Controller.AutoPlayModeEnabled)
		{
			_scene.SetActiveAutoMark(false);
		}
	}

	public override void OnInputReleased()
	{
		if (_scene.Controller.AutoPlayModeEnabled)
		{
			_scene.SetActiveAutoMark(true);
		}
	}

	private void ShowSkillNumberBigLabel(Vector3 pos, int damage)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var ngui = pool.Spawn("SkillDamageBigLabel");
		ngui.parent = _scene.GameUiRoot;
		// The projected UI world point is assigned to localPosition as a whole, z included, unlike
		// ShowDamageLabel, which keeps only x and y.
		ngui.localPosition = _scene.GameUiCamera.ViewportToWorldPoint(_scene.MidCamera.WorldToViewportPoint(pos));
		ngui.localScale = Vector3.one;
		var label = ngui.GetComponent<SkillDamageBigLabel>();
		label.Init(0.3f, 0.2f, 0.3f, 50, 5f, damage);
	}

	private void ShowSkillNumberSmallLabel(Vector3 pos, int damage)
	{
		var pool = PathologicalGames.PoolManager.Pools["InGamePrefab"];
		var ngui = pool.Spawn("SkillDamageSmallLabel");
		ngui.parent = _scene.GameUiRoot;
		ngui.localPosition = _scene.GameUiCamera.ViewportToWorldPoint(_scene.MidCamera.WorldToViewportPoint(pos));
		ngui.localScale = Vector3.one;
		var label = ngui.GetComponent<SkillDamageSmallLabel>();
		label.Init(0.2f, 0.3f, 0.45f, -10, 0f, 60, damage);
	}

	private readonly GameScene _scene;
	private IHOTweenComponent _waveToBossUiChangeTweener; // 보스 정보가 나타날때, 웨이브 정보가 사라짐
	private IHOTweenComponent _waveClearTweener;          // 웨이브 클리어 라벨 트위너
	private IHOTweenComponent _waveCountTweener;          // 웨이브 카운트 라벨 트위너
	private IHOTweenComponent _waveSkipTweener;           // 웨이브 스킵 트위너
	private IHOTweenComponent _hordeRewardTweener;        // 호드 보상 트위너
	private readonly Dictionary<Transform, GameHpBar> _gameHpBars;
	private IHOTweenComponent _coreHpShakeTweener;
	private IHOTweenComponent _coreHitBgTweener;
	/// <summary>
	/// Running total shown on _healLabel while _healLabelTimer is active; it is reset by the first
	/// timed heal after the timer ends.
	/// </summary>
	private int _healAccumAmount;
	private CoreNumberLabel _healLabel;
	/// <summary>
	/// Its Active state decides whether a timed heal merges into _healLabel or spawns a new label.
	/// </summary>
	private readonly ActiveTimer _healLabelTimer;
	private IHOTweenComponent _monsterCountLabelTweener;   // 몬스터 카운트 라벨 트위너
	private IHOTweenComponent _bossCounterAttackTweener;   // 카운터 어택 트위너
	private IHOTweenComponent _balloonShowTweener;         // 보스 대사 말풍선
	private IHOTweenComponent _balloonDisappearTweener;    // 보스 대사 말풍선
	/// <summary>
	/// Paused yoyo loops that run only between OnWarningEnable and OnWarningDisable.
	/// </summary>
	private IHOTweenComponent _warningIconTweener;
	private IHOTweenComponent _warningAlphaTweener;
	private IHOTweenComponent _bossHpShakeTweener;
	/// <summary>
	/// Count label per target, filled by OnShowCountLabel and emptied by OnHideCountLabel.
	/// </summary>
	private readonly Dictionary<Transform, GameCountLabel> _gameCountLabels;
	private IHOTweenComponent _skillInfoTweener;          // 스킬 정보 트위너
	private IHOTweenComponent _buffPowerUpTweener;        // 파워업 버프 트위너
	private IHOTweenComponent _buffCoreHealTweener;       // 코어회복 버프 트위너
	private IHOTweenComponent _endlessTagTweener;        // 팀 교체 트위너
	private IHOTweenComponent _bigDamageReduceTweener;   // 대미지 감소 트위너
}
