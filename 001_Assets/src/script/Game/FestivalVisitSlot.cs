/*
 * Fills one day cell of the visit event. Assigning Day looks up the current festival and sets the
 * day label, the day's first reward, the VIP bonus tag, and the stamp state against the user's
 * progress.
 */
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Holoville.HOTween;
using UnityEngine;

public class FestivalVisitSlot : MonoBehaviour {
	public PrefabInstance PrefabProductSlot;
	public UILabel DayLabel;
	public UISprite StampSprite;

	public GameObject BonusTag;
	public UILabel BonusRequiredRankLabel;

	public int Day {
		set {
			var lastday = G.Uc.User.FestivalVisitProgress;

			var festival = FestivalManager.Instance.VisitContext.GetFestival(G.Uc);
			// With no festival, the setter returns before touching the cell, so the template
			// content stays.
			if (festival == null) return;

			DayLabel.text = value.ToString();
			// Day is one-based, so day 1 reads Rewards[0][0]; only the first goods of a day is
			// shown.
			Reward = festival.Rewards[value - 1][0];
			BonusRequiredRank = festival.BonusRequiredVipLevels[value - 1];

			// Days before the progress day show a static stamp, and the progress day itself gets
			// the animated stamp.
			StampSprite.gameObject.SetActive(value < lastday);

			if (value == lastday) {
				AnimateStamp();
			}
		}
	}

	ProductSlot ProductSlot {
		// Resolved through PrefabInstance.GetInstance on every access.
		get { return PrefabProductSlot.GetInstance().GetComponent<ProductSlot>(); }
	}

	Goods Reward {
		set {
			ProductSlot.gameObject.SetActive(true);
			ProductSlot.transform.SetLocalPositionXY(0, 0);
			ProductSlot.Goods = value;

			// Character rewards are shrunk to 0.9 and moved down 2 units.
			if (value.Type == GoodsType.Character) {
				ProductSlot.transform.localScale = Vector3.one * 0.9f;
				ProductSlot.transform.SetLocalPositionY(-2);
			}
		}
	}

	int BonusRequiredRank {
		set {
			// A positive VIP level shows the bonus tag with that level and x2; zero or less hides
			// it.
			if (value > 0) {
				BonusTag.SetActive(true);
				BonusRequiredRankLabel.text = string.Format("[fff89a]V{0}[-]     [dd]x2", value);
			} else {
				BonusTag.SetActive(false);
			}
		}
	}

	void AnimateStamp() {
		StampSprite.transform.localScale = Vector3.one * 5;
		TweenUtility.TweenTo(StampSprite.transform, "localScale", Vector3.one, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);
		StampSprite.alpha = 0;
		TweenUtility.TweenTo(StampSprite, "alpha", 1f, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);
		StampSprite.gameObject.SetActive(true);
	}
}
