/*
 * Shows the daily reward board for the new-user or return-user support event, one slot per day on
 * an ellipse with the last day in the center. The two static entry points fill an Argument with
 * the festival from FestivalManager, the user's progress and texts, then show it as a modal.
 * OnShow builds the slots from that Argument. When the festival is null and G.Comm is null, it
 * builds a fixed seven-day sample at progress 3 instead. Days before the progress day get a stamp,
 * and the progress day gets an animated stamp and a highlighted frame. Each slot shows the texture
 * named by IconName, or else the first reward goods.
 */
using System;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using Holoville.HOTween;
using TemplateTable;
using UnityEngine;

public class FestivalUserSupportDialog : UiDialog {
	public class Argument {
		public FestivalUserSupport Festival;
		public int Progress;
		public string Title;
		public string Description;
		public string BgImage;
		public int CharacterId;
	}

	FestivalUserSupportDialogAccessor _accessor;
	ActiveTimer _touchTimer;

	public static UiDialogHandle ShowNewUserSupportDialog() {
		return G.UiManager.ShowModalRoot<FestivalUserSupportDialog>(new Argument {
			Festival = FestivalManager.Instance.UserSupport.GetFestivalNewUserSupport(G.Uc),
			Progress = G.Uc.User.FestivalNewUserSupportProgress,
			Title = Core.Utility.Nls.Str("정착지원 이벤트"),
			Description = Core.Utility.Nls.Str("정착지원 이벤트 선물은\n우편함에서 확인하세요."),
			BgImage = "Attendance_InnerFrame_BG_01",
			CharacterId = 10009941
		} , UiManager.ShowModalOption.BlackCurtain);
	}

	public static UiDialogHandle ShowReturnUserSupportDialog() {
		return G.UiManager.ShowModalRoot<FestivalUserSupportDialog>(new Argument {
			Festival = FestivalManager.Instance.UserSupport.GetFestivalReturnUserSupport(G.Uc),
			Progress = G.Uc.User.FestivalReturnUserSupportProgress,
			Title = Core.Utility.Nls.Str("복귀 유저 출첵 이벤트"),
			Description = Core.Utility.Nls.Str("복귀 환영 선물은\n우편함에서 확인하세요!"),
			BgImage = "Attendance_InnerFrame_BG_02",
			CharacterId = 10009941
		} , UiManager.ShowModalOption.BlackCurtain);
	}

	protected void Awake() {
		_accessor = GetComponent<FestivalUserSupportDialogAccessor>();
		_touchTimer = new ActiveTimer(TimerUpdateType.Update);
	}

	public override void OnShow(object param) {
		var p = (Argument)param;

		// With a null festival and G.Comm set, no slots are built.
		if (p.Festival != null) {
			CreateSlots(p);
		} else if (G.Comm == null) {
			var festival = new FestivalUserSupport {
				DailyRewards = new FestivalUserSupport.SupportReward[] {
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Character(10003621) }, ConvertToUserElement = true
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Character(10010523), Goods.Character(10010523), Goods.Character(10010523) }
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Character(10010543), Goods.Character(10010543), Goods.Character(10010543) }
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Character(10010533), Goods.Character(10010533), Goods.Character(10010533) }
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Medal(30000) }
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.Ruby(30) }
					},
					new FestivalUserSupport.SupportReward {
						Rewards = new Goods[] { Goods.CharacterPickTicket(320003) }
					}
				}
			};

			CreateSlots(new Argument {
				Festival = festival,
				Progress = 3,
				Title = Core.Utility.Nls.Str("정착지원 이벤트"),
				Description = Core.Utility.Nls.Str("정착지원 이벤트 선물은\n우편함에서 확인하세요."),
				BgImage = "Attendance_InnerFrame_BG_01",
				CharacterId = 10009941
			});
		}
	}

	void CreateSlots(Argument arg) {
		// Old slots are removed first so showing again does not stack duplicates.
		Utility.DestroyChildAll(_accessor.Slots);

		if (arg.Festival.DailyRewards == null || arg.Festival.DailyRewards.Length == 0) {
			return;
		}

		var totalDays = arg.Festival.DailyRewards.Length;
		for (var day = 1; day <= totalDays; day++) {
			var reward = arg.Festival.DailyRewards[day - 1];

			if (reward.ConvertToUserElement) {
				var userElement = G.Uc.GetFirstGivenCharacterElement();
				// Each goods is passed through ConvertElementOrNot with the element of the user's
				// first given character.
				reward.Rewards = reward.Rewards.Select(g => g.ConvertElementOrNot(userElement)).ToArray();
			}

			var go = NGUITools.AddChild(_accessor.Slots, _accessor.SlotTemplate.gameObject);
			go.transform.localPosition = GetSlotPosition(day, totalDays, (totalDays + 1) / 2);

			var slot = go.GetComponent<FestivalUserSupportSlotAccessor>();

			slot.DayLabel.text = Core.Utility.Nls.Format("{0}일차", day);
			// Stamps are shown on days strictly before Progress; at progress 3, days 1 and 2 are
			// stamped and day 3 gets the animation below.
			slot.Stamp.gameObject.SetActive(day < arg.Progress);

			if (day == arg.Progress) {
				// The stamp starts five times its size and fully transparent, then tweens to
				// normal scale and full alpha over one second with an ease-in cubic curve.
				slot.Stamp.transform.localScale = Vector3.one * 5f;
				TweenUtility.TweenTo(slot.Stamp.transform, "localScale", Vector3.one, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);

				slot.Stamp.alpha = 0f;
				TweenUtility.TweenTo(slot.Stamp, "alpha", 1f, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);

				slot.Stamp.gameObject.SetActive(true);
			}

			slot.Frame.spriteName = day == arg.Progress ? "Event_Reward_Frame_02" : "Event_Reward_Frame_01";

			// The last day sits in the center, so it gets a bigger frame and a 1.4 product scale
			// against 0.8 for the ring days.
			if (day == totalDays) {
				slot.Frame.width = 180;
				slot.Frame.height = 204;
				slot.ProductSlot.transform.localScale = Vector3.one * 1.4f;
			} else {
				slot.Frame.width = 140;
				slot.Frame.height = 154;
				slot.ProductSlot.transform.localScale = Vector3.one * 0.8f;
			}

			// IconName takes priority over Rewards, and the texture is loaded from the Event/
			// path.
			if (string.IsNullOrEmpty(reward.IconName) == false) {
				slot.ProductSlot.gameObject.SetActive(false);
				slot.IconImage.gameObject.SetActive(true);

				var url = "Event/" + reward.IconName;

				StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(slot.IconImage, url, false));
			} else if (reward.Rewards != null && reward.Rewards.Length > 0) {
				slot.ProductSlot.gameObject.SetActive(true);
				slot.IconImage.gameObject.SetActive(false);

				slot.ProductSlot.Goods = reward.Rewards[0];
				slot.ProductSlot.IconImage.MakePixelPerfect();
			}

			go.SetActive(true);
		}

		_accessor.TitleLabel.text = arg.Title;
		_accessor.Message_DescLabel.text = arg.Title;
		_accessor.Message_SubDescLabel.text = arg.Description;
		_accessor.CharacterPortrait.SetCharacterAsync(arg.CharacterId, portrait => {
			portrait.PlayAnimation("Idle", true);
		});
	}

	/// <summary>
	/// The last day sits at the origin. Every other day is placed at angle 2π(day-1)/(totalDays-1),
	/// with x stretched by 1.2 into a 240 by 200 ellipse. With 7 days, day 1 is at angle 0, giving
	/// (0,200) at the top, and day 4 is at π, giving (0,-200) at the bottom. When totalDays is 1,
	/// the early return comes before the division.
	/// </summary>
	static Vector2 GetSlotPosition(int day, int totalDays = 7, int colSize = 4) {
		if (day == totalDays) {
			return Vector2.zero;
		}

		var radian = Mathf.PI / (totalDays - 1) * (day - 1) * 2;
		var x = Mathf.Sin(radian) * 200 * 1.2f;
		var y = Mathf.Cos(radian) * 200;

		return new Vector2(x, y);
	}

	public void OnCloseButtonClick() {
		Hide(true);
	}

	public string GetRewardString(FestivalUserSupport.SupportReward supportReward) {
		// Characters are looked up in Character.Table by goods value and grouped with counts.
		var chars = supportReward.Rewards.Where(g => g.Type == GoodsType.Character).Select(g => Character.Table[g.Value]);
		var charCounts = chars.GetCharacterAndCounts().ToArray();
		var rewards = supportReward.Rewards.Where(g => g.Type != GoodsType.Character);
		var rewardStrings = rewards.Select(g => g.ToLocaleString());

		if (charCounts.Length == 0) {
			return string.Join("\n+ ", rewardStrings.ToArray());
		}

		var charCountStrings = charCounts.Select(c => c.ToLocaleString());
		// Non-character rewards come first, then character counts, joined by a newline and "+ ".
		return string.Join("\n+ ", rewardStrings.Concat(charCountStrings).ToArray());
	}
}
