/*
 * Shows a sliding notice during an endless run, either for the next recorded distance the player
 * is approaching or for the moment one is passed. Init must run first, because it builds two
 * reusable tween sequences, one per notice kind. UpdateNextUser picks a target record and clears
 * _isShowNextUser. UpdateOvertaking then watches only that record until the distance reaches it,
 * and sets the flag again so the next call searches afresh. Both notices share one widget, so each
 * show first completes the other sequence.
 */
using System;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public class EndlessDistanceNotice : MonoBehaviour
{
	public EndlessDistanceNoticeAccessor Accessor;

	private UIWidget _widget;
	private int _nextUserIndex;
	/// <summary>
	/// Built with AutoKill(false) in Init so each can be restarted for every notice instead of
	/// being discarded after its first run.
	/// </summary>
	private IHOTweenComponent _noticeTweener;
	private IHOTweenComponent _overtakingTweener;
	private bool _isShowNextUser = true;

	public void Init()
	{
		_widget = GetComponent<UIWidget>();

		var nextSequence = new Holoville.HOTween.Sequence(new SequenceParms().AutoKill(false));
		// Only the next-record notice waits before sliding in. The overtaking sequence starts
		// moving at once.
		nextSequence.AppendInterval(G.GameSettings.EndlessNoticeDelay);
		nextSequence.Append(TweenUtility.TweenTo(transform, "localPosition", new Vector3(0, -60f, 0), 0.35f, easeType: EaseType.EaseOutExpo));
		nextSequence.AppendInterval(G.GameSettings.EndlessNoticeDuration);
		nextSequence.Append(TweenUtility.TweenTo(_widget, "alpha", 0f, 0.4f, easeType: EaseType.EaseInExpo));
		_noticeTweener = nextSequence;

		var overtakingSequence = new Holoville.HOTween.Sequence(new SequenceParms().AutoKill(false));
		overtakingSequence.Append(TweenUtility.TweenTo(transform, "localPosition", new Vector3(0, -60f, 0), 0.35f, easeType: EaseType.EaseOutExpo));
		overtakingSequence.AppendInterval(G.GameSettings.EndlessNoticeDuration);
		overtakingSequence.Append(TweenUtility.TweenTo(_widget, "alpha", 0f, 0.4f, easeType: EaseType.EaseInExpo));
		_overtakingTweener = overtakingSequence;
	}

	public bool CheckNextUser(int distance)
	{
		// Returns false when records are missing or empty, which keeps the later indexing from
		// running on an empty list. The distance is only compared with the last record's
		// WeeklyMaxDistance.
		return G.GameContext.EndlessUserRecords != null && G.GameContext.EndlessUserRecords.Count > 0
			&& distance < G.GameContext.EndlessUserRecords.Last().WeeklyMaxDistance;
	}

	public void UpdateOvertaking(int distance)
	{
		// Does nothing until UpdateNextUser has chosen a target record.
		if (_isShowNextUser)
		{
			return;
		}

		var user = G.GameContext.EndlessUserRecords[_nextUserIndex];
		if (distance >= user.WeeklyMaxDistance)
		{
			ShowOvertaking();
			_isShowNextUser = true;
		}
	}

	public void UpdateNextUser(int distance, int targetDistance)
	{
		if (!CheckNextUser(targetDistance))
		{
			return;
		}

		if (_isShowNextUser)
		{
			// Scans from the current index for the first record above targetDistance. If no record
			// qualifies, the index keeps its old value.
			for (var i = _nextUserIndex; i < G.GameContext.EndlessUserRecords.Count; i++)
			{
				var distanceRecord = G.GameContext.EndlessUserRecords[i];
				if (distanceRecord.WeeklyMaxDistance > targetDistance)
				{
					_nextUserIndex = i;
					break;
				}
			}

			_isShowNextUser = false;
		}

		var next = G.GameContext.EndlessUserRecords[_nextUserIndex].WeeklyMaxDistance;
		// For example, with the next record at 500, a target of 450 and a range of 100, the gap is
		// 50, so the notice shows.
		if (next - targetDistance < G.GameSettings.EndlessNoticeDisatanceRange && targetDistance < next)
		{
			ShowNext(targetDistance);
		}
	}

	private void ShowNext(int distance)
	{
		var user = G.GameContext.EndlessUserRecords[_nextUserIndex];

		Accessor.ImageOvertaking.SetActive(false);
		Accessor.ImageNext.SetActive(true);
		Accessor.Labels.SetActive(true);

		Accessor.MessageLabel.gameObject.SetActive(false);
		Accessor.Labels_NameLabel.gameObject.SetActive(true);
		Accessor.Labels_DistanceLabel.gameObject.SetActive(true);
		Accessor.Labels_AverageLabel.gameObject.SetActive(true);
		Accessor.Labels_NameLabel.transform.SetLocalPositionY(24f);

		// The player's own record gets a fixed localized message and no profile picture.
		if (user.Uid == G.Uid)
		{
			Accessor.Labels.transform.SetLocalPositionX(66f);
			Accessor.Labels_NameLabel.text = Core.Utility.Nls.Str("내 최고 기록까지");
			Accessor.Profile.gameObject.SetActive(false);
		}
		else
		{
			var other = G.UserDigestCache.Get(user.Uid);
			if (other == null)
			{
				// When no cached digest exists for that uid, the notice is hidden instead of being
				// shown with no name.
				gameObject.SetActive(false);
				return;
			}

			Accessor.Labels.transform.SetLocalPositionX(96);
			Accessor.Labels_NameLabel.text = other.Name;
			Accessor.Profile.SetActive(true);
			Accessor.Profile_ProfileTexture.GetComponent<WebTexture>().Url = other.PhotoUrl;
		}

		Accessor.Labels_DistanceLabel.text = string.Format("{0}", user.WeeklyMaxDistance - distance);
		// Shifts the suffix label for one, two or more digits: "5" gives -20, "45" gives -8, and
		// "450" or longer is capped at 4.
		float adjustX = -20 + (12 * Math.Min(Accessor.Labels_DistanceLabel.text.Length - 1, 2));
		Accessor.Labels_AverageLabel.transform.SetLocalPositionX(adjustX);

		gameObject.SetActive(true);
		// Jumps the other sequence to its end so the two don't drive position and alpha at the
		// same time.
		_overtakingTweener.Complete();
		// Resets to the start position and full opacity before the restarted sequence slides to
		// -60 and fades out.
		transform.SetLocalPositionY(60f);
		GetComponent<UIWidget>().alpha = 1;
		_noticeTweener.Restart();
	}

	private void ShowOvertaking()
	{
		var user = G.GameContext.EndlessUserRecords[_nextUserIndex];

		Accessor.ImageOvertaking.SetActive(true);
		Accessor.ImageNext.SetActive(false);

		if (user.Uid == G.Uid)
		{
			Accessor.Labels.SetActive(false);
			Accessor.MessageLabel.gameObject.SetActive(true);
			Accessor.MessageLabel.text = Core.Utility.Nls.Str("내 최고 기록 돌파");
			Accessor.Profile.gameObject.SetActive(false);
		}
		else
		{
			var oponent = G.UserDigestCache.Get(user.Uid);
			if (oponent == null)
			{
				gameObject.SetActive(false);
				return;
			}

			Accessor.Labels.SetActive(true);
			Accessor.Labels_DistanceLabel.gameObject.SetActive(false);
			Accessor.Labels_AverageLabel.gameObject.SetActive(false);
			Accessor.Labels_NameLabel.transform.SetLocalPositionY(0);
			Accessor.Labels_NameLabel.text = oponent.Name;

			Accessor.MessageLabel.gameObject.SetActive(false);
			Accessor.Profile.SetActive(true);
			Accessor.Profile_ProfileTexture.GetComponent<WebTexture>().Url = oponent.PhotoUrl;
		}

		gameObject.SetActive(true);
		_noticeTweener.Complete();
		transform.SetLocalPositionY(60f);
		GetComponent<UIWidget>().alpha = 1;
		_overtakingTweener.Restart();
	}
}
