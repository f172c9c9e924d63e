/*
 * Displays the remaining seconds of an assigned ActiveTimer, rounded up, and calls OnTimeOutFunc
 * every frame once the timer is inactive or unassigned. OnSpawned clears both fields, so every
 * pooled reuse must assign them again.
 */
using System;
using PathologicalGames;
using UnityEngine;

public class GameCountLabel : MonoBehaviour
{
	public tk2dTextMesh Text;

	public ActiveTimer Timer;
	public Action OnTimeOutFunc;

	protected void OnSpawned()
	{
		Timer = null;
		OnTimeOutFunc = null;
	}

	protected void Update()
	{
		if (Timer == null)
		{
			OnTimeOutFunc();
			return;
		}
		
		Text.text = string.Format("{0}", Math.Ceiling(Timer.RemainTime));

		if (Timer != null && Timer.Active == false)
			OnTimeOutFunc();
	}
}
