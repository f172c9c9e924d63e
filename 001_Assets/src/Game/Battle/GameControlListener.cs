/*
 * Each virtual method here is one battle notice. GameController keeps a list of listeners, and its
 * Notify calls the matching method on each of them. Every method has a GameController method of
 * the same name that forwards it, except two: LogicPlayTimeUpdated is sent from FixedUpdate, and
 * OnTankStatActivated is sent by OnTankStatUsed.
 */
using System;
using GameCommon.Data;
using UnityEngine;

// What a GameController tells the scene (GameControlHandler), the tutorial and dialogs about the battle.
// Every notice does nothing here; a listener overrides the ones it shows.
public abstract class GameControlListener
{
	/// <summary>
	/// Gives the total play time in seconds, summed from fixed time steps. It is sent each
	/// FixedUpdate after the level starts, until a result.
	/// </summary>
	public virtual void LogicPlayTimeUpdated(float time) { }
	public virtual void OnWaveCountUpdate(int current, int total) { }
	public virtual void OnGameDistanceUpdate(int distance) { }
	public virtual void OnEndlessNoticeUpdate(int distance, int targetDistance) { }
	public virtual void OnWaveChanged(bool skipWave) { }
	public virtual void OnWaveStart(int wave, string backgroundImage, CharacterElement element, int total, float scrollDuration, bool skipWave) { }
	public virtual void OnWaveRemainTimeChanged(int seconds) { }
	/// <summary>
	/// Comes at most once until the controller's RestoreResultState, and never after
	/// OnCoreDestroyed, because both share the controller's ResultState gate.
	/// </summary>
	public virtual void OnStageClear() { }
	public virtual void OnIntroStageClear() { }
	/// <summary>
	/// The controller passes Vector2.one for scale and Vector2.zero for offset when its caller gave
	/// none; timer may be null.
	/// </summary>
	public virtual void OnShowHpBar(Transform target, Func<float> getRateFunc, Color color, ActiveTimer timer, Vector2 scale, Vector2 offset) { }
	public virtual void OnHideHpBar(Transform target) { }
	public virtual void OnBackgroundScrollScaleChanged(float scale) { }
	public virtual void OnTakenPartyPowerUpItem() { }
	public virtual void OnShowWaveSkipSplash(float duration) { }
	public virtual void OnHealDropPointChanged(int point, int maxPoint) { }
	/// <summary>
	/// finalDamage is null when the caller of GameController.OnCoreHit leaves it out.
	/// </summary>
	public virtual void OnCoreHit(Transform source, float maxHp, BulletBase bulletSource, Vector3 offset, int damage, int? finalDamage) { }
	/// <summary>
	/// duration is null unless the caller of GameController.OnCoreHeal gives one.
	/// </summary>
	public virtual void OnCoreHeal(int amount, float? duration) { }
	public virtual void OnCoreHpChanged(int maxHp, int hp) { }
	/// <summary>
	/// Gated like OnStageClear: only the first of the two reaches the listeners until
	/// RestoreResultState.
	/// </summary>
	public virtual void OnCoreDestroyed() { }
	public virtual void OnMonsterCountUpdated(int remainCount) { }
	public virtual void OnBossSpawned(GameMonster monster, bool lastWave) { }
	public virtual void OnBossDespawned(GameMonster monster) { }
	public virtual void OnBossHit(GameMonster monster, GameObject source, int damage) { }
	public virtual void OnBossActionCanceled(GameMonster monster) { }
	public virtual void OnBalloonEnable(string text, MonsterBalloonType type) { }
	public virtual void OnBalloonUpdate(Transform tf, Vector3 offset) { }
	public virtual void OnBalloonDisable() { }
	public virtual void OnWarningEnable() { }
	public virtual void OnWarningDisable() { }
	public virtual void OnShowImageEffect(string spriteName, Transform target, Vector2 offset, float scale) { }
	public virtual void OnShowCountLabel(Transform target, ActiveTimer timer, Vector2 scale, Vector2 offset) { }
	public virtual void OnHideCountLabel(Transform target) { }
	public virtual void OnTagButtonUsed(int index) { }
	public virtual void OnTeamTaggedReady(int index) { }
	public virtual void OnTeamTaggedFinish(int index) { }
	/// <summary>
	/// duration and maxTime are 0 unless the caller gives them.
	/// </summary>
	public virtual void OnSkillInit(int index, UIEventListener.VoidDelegate callback, bool initialCoolDown, float duration = 0f, float maxTime = 0f) { }
	public virtual void OnSkillActive(int index, bool enable) { }
	public virtual void OnSkillUsed(int index) { }
	public virtual void OnSkillCoolDown(int index, float duration) { }
	public virtual void OnSkillRecovery(int index, Vector3 pos) { }
	public virtual void OnSkillEffectSet(int index, ParticleSystem eff, Vector3 offset) { }
	public virtual void OnSkillHit(Vector3 pos, int damage, int type) { }
	public virtual void OnSkillToggled(int index, bool toggled) { }
	public virtual void OnPowerUpBuffActivated(float duration) { }
	public virtual void OnCoreHealBuffActivated(float percent) { }
	public virtual void OnTankStatActivated(TankStatType type) { }
	public virtual void OnInputPressed() { }
	public virtual void OnInputReleased() { }
}
