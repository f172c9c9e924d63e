/*
 * Base for tank skills bound to a GameCore, a level and skill data. By default a skill preloads
 * nothing, can never execute, is always active and leaves damage unchanged. Subclasses use Level
 * to index their per-level data arrays.
 */
using System.Collections.Generic;
using GameCommon.Data;

public class TankSkillBase
{
	protected GameCore Core;
	protected short Level;
	public GameCommon.Data.TankSkill TankSkill;
	
	public TankSkillBase(GameCore core, GameCommon.Data.TankSkill tankSkill, short level)
	{
		Core = core;
		Level = level;
		TankSkill = tankSkill;
	}

	public virtual IEnumerable<GameResourceEntry> GetPreloadEntries()
	{
		yield break;
	}
	
	public virtual void OnUpdate()
	{
	}
	public virtual void OnExecute()
	{
	}
	public virtual bool CanExecute()
	{
		return false;
	}
	public virtual bool Active()
	{
		return true;
	}
	public virtual void OnRevive()
	{
	}
	public virtual void OnWaveStart()
	{
	}
	/// <summary>
	/// Overrides return a replacement damage value; null keeps the incoming damage.
	/// </summary>
	public virtual int? OnDamaged(HitInfo info, int damage)
	{
		return null;
	}
}
