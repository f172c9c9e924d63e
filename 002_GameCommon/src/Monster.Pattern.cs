/*
 * Defines monster pattern data. A SequencePattern holds a list of pattern steps, each with its
 * actions, balloon texts, animation timing, sound and limits, plus phase entries keyed by HP
 * percentage.
 */
using System.ComponentModel;
using Core.Utility;
using Newtonsoft.Json;

namespace GameCommon.Data
{
	/// <summary>
	/// Like MonsterAction, concrete pattern subclasses are read through KindJsonConverter on the
	/// base type.
	/// </summary>
	[JsonConverter(typeof(KindJsonConverter), "Pattern", "Pattern")]
	public class MonsterPattern
	{
		public string Name;
	}

	public class AnimationTimePause
	{
		public float Delay;
		public float Duration;
	}

	public class SequencePatternItem
	{
		public string[] Actions;
		public BalloonTextPattern[] Texts;
		public WarningSplashAction Warning;
		public float Duration;
		public int[] NextPatterns;
		public int[] CancelPatterns;
		public int? FaintPattern;
		public string Animation;

		/// <summary>
		/// Defaults to 1 so an omitted value plays the animation at normal speed.
		/// </summary>
		[DefaultValue(1f)]
		public float AnimationTimeScale = 1f;

		public float AnimationTimeSkip;
		public AnimationTimePause AnimationTimePause;
		public string Sound;
		public float SoundDelay;
		public int IterationCount;
		public int? MaxCount;
		public float? CoolDown;
	}

	public class SequencePhaseItem
	{
		public int Pattern;
		public float HpPercent;
	}

	public class SequencePattern : MonsterPattern
	{
		public SequencePatternItem[] Sequence;
		public SequencePhaseItem[] Phases;
	}
}
