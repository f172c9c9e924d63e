/*
 * Registers the device for push tokens and keeps the app's local notifications in step with the
 * user's state. Awake wires the iOS token callback and the Android messaging listeners, then
 * starts registration; success callbacks store RegisteredToken. Every pause or resume first clears
 * scheduled Android notifications. Pause then rebuilds the stamina, ruby subscription and horde
 * ranking reminders, while resume resets the icon badge. Every reminder time passes
 * CanReceivePushAt, which blocks night hours unless the user allowed night pushes. All scheduling
 * ends in the seconds-based Android call, whose id is returned to the caller.
 */
using System;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using Core.Utility;
using Core;
using UnityEngine;
using TemplateTable;

public class NotificationManager : MonoBehaviour
{
	public string RegisteredToken { get; private set; }

	protected void Awake()
	{
		// Apple Push Notification Service에 장치 토큰을 성공적으로 등록하여 응답을 받으면 실행된다.
		// @서드파티: iOS 전용
		IOSNotificationController.Instance.OnDeviceTokenReceived = OnApnsTokenReceived;

		// Google Cloud Messaging 설정에 문제가 있어 등록을 실패하면 주어지는 콜백. 재시도해도 실패할 확률이 높음
		// @서드파티: Android 전용
		GoogleCloudMessageService.instance.addEventListener(GCMEvents.REGISTRATION_FAILED, OnRegisterFailed);

		// Google Cloud Messaging 서버로부터 registration ID를 받아 성공적으로 등록하면 주어지는 콜백
		// @서드파티: Android 전용
		GoogleCloudMessageService.instance.addEventListener(GCMEvents.REGISTRATION_RECIVED, OnRegisterSucceeded);

		// The loaded message is only written to the trace log.
		GoogleCloudMessageService.instance.addEventListener(GCMEvents.MESSAGE_LOADED, OnMessageLoaded);

		// 푸시 토큰을 획득하기 위해 (Android의 경우 서버에 등록을 해야 함) 장치 등록
		RegisterDevice();
	}

	public void OnApplicationPause(bool pause)
	{
		G.Logger.InfoFormat($"{nameof(NotificationManager)}.{nameof(OnApplicationPause)}({pause})");

		// Clearing first means the rebuild on pause starts empty instead of piling duplicates, and
		// on resume nothing stays queued while the app is open.
		CancelLocalNotifications();
		if (pause)
		{
			UpdateLocalNotifications();
		}
		else
		{
			// RegisteredToken is set by either the iOS or the Android success callback, so the
			// badge is reset once any token has been received.
			if (!string.IsNullOrEmpty(this.RegisteredToken))
			{
				IOSNotificationController.Instance.ApplicationIconBadgeNumber(0);
			}
		}
	}

	/// <summary>
	/// Refresh local push notification.
	/// </summary>
	public void RefreshLocalNotification()
	{
		CancelLocalNotifications();
		UpdateLocalNotifications();
	}

	/// <summary>
	/// Android 전용 Toast 메시지를 보여준다.
	/// </summary>
	public void ShowToast(string message)
	{
		AndroidToast.ShowToastNotification(message, AndroidToast.LENGTH_LONG);
	}

	private static bool CanReceivePushAt(int targetHour)
	{
		// With the night-push flag on, every hour is allowed; otherwise the target hour must fall
		// outside the night push window.
		return G.Uc.GetUserConfigFlag(UserConfigFlag.ReceivePushAtNight) || !GameRule.Data.IsNightPushTime(targetHour);
	}

	/// <summary>
	/// 주어진 시간만큼 후에 푸시 알림을 등록 (Android: 반환된 ID를 기반으로 스케줄 등록)
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, int seconds = 5)
	{
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(ScheduleLocalNotification)}(t:{title}/m:{message}/s:{seconds})");

		int id = 0;
		// @서드파티
		id = AndroidNotificationManager.instance.ScheduleLocalNotification(
			title,
			message,
			seconds);

		return id;
	}

	/// <summary>
	/// 주어진 시간대에 푸시 알림을 등록 (Android: 반환된 ID를 기반으로 스케줄 등록)
	/// </summary>
	public int ScheduleLocalNotification(string title, string message, System.DateTime targetTime)
	{
		// Ceiling rounds up partial seconds, so a target 10.2 s ahead becomes 11. A target now or
		// in the past, or at a blocked hour, returns -1 and schedules nothing.
		int seconds = (int) System.Math.Ceiling((targetTime - Clock.ServiceNow).TotalSeconds);
		if (seconds <= 0)
		{
			return -1;
		}
		if (!CanReceivePushAt(targetTime.Hour))
		{
			return -1;
		}
		return ScheduleLocalNotification(title, message, seconds);
	}

	/// <summary>
	/// 등록된 ID를 기반으로 취소 (Android: 스케줄 취소, iOS: ID를 기반으로 알림 정리)
	/// </summary>
	public void CancelLocalNotification(int id)
	{
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(CancelLocalNotification)}(id:{id})");
		// The same id is sent to both platforms' cancel calls.
		AndroidNotificationManager.instance.CancelLocalNotification(id, true);
		IOSNotificationController.Instance.CancelLocalNotificationById(id);
	}

	private void RegisterDevice()
	{
		GoogleCloudMessageService.instance.RgisterDevice();
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(RegisterDevice)}()");
	}

	private void LoadLastMessage()
	{
		GoogleCloudMessageService.instance.LoadLastMessage();
	}

	#region Registration Callback

	private void OnApnsTokenReceived(IOSNotificationDeviceToken arg)
	{
		RegisteredToken = arg.tokenString;
		IOSNotificationController.Instance.ApplicationIconBadgeNumber(0);
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(OnApnsTokenReceived)}(Token={RegisteredToken})");
	}

	private void OnRegisterFailed()
	{
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(OnRegisterFailed)}()");
	}

	private void OnRegisterSucceeded()
	{
		RegisteredToken = GoogleCloudMessageService.instance.registrationId;
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(OnRegisterSucceeded)}(ID={RegisteredToken})");
	}

	private void OnMessageLoaded()
	{
		G.Logger.TraceFormat($"{nameof(NotificationManager)}.{nameof(OnMessageLoaded)}(MSG={GoogleCloudMessageService.instance.lastMessage})");
	}
	#endregion

	private void UpdateLocalNotifications()
	{
		// Without user context nothing is rebuilt, so a pause at that point leaves no
		// notifications scheduled because the cancel has already run.
		if (G.Uc == null)
		{
			return;
		}
		UpdateStaminaRefillNotification();
		UpdateTakeRubySubscriptionNotification();
		UpdateHordeRankingEndNotification();
	}

	private void UpdateStaminaRefillNotification()
	{
		G.Logger.InfoFormat($"{nameof(NotificationManager)}.{nameof(UpdateStaminaRefillNotification)}()");
		if (!G.Uc.GetUserConfigFlag(UserConfigFlag.AllowStaminaRefillPushNotification))
		{
			return;
		}
		if (G.Uc.User.Stamina >= G.Uc.User.GetStaminaMaxCount())
		{
			return;
		}
		// The refill in progress is counted through its remaining time, hence the -1. Example: max
		// 10, stamina 7, period 300 s, 120 s left on the current refill gives 2 × 300 + 120 = 720
		// s until full.
		int remainingRefillCount = System.Math.Max(G.Uc.User.GetStaminaMaxCount() - G.Uc.User.Stamina - 1, 0);
		int remainingSeconds = (int) System.Math.Ceiling(GameCommon.Data.GameRule.Data.StaminaRefillPeriod.TotalSeconds * remainingRefillCount + G.Uc.GetStaminaRefillRemainingTime().TotalSeconds);
		if (remainingSeconds <= 0)
		{
			return;
		}
		System.DateTime targetTime = Clock.ServiceNow + System.TimeSpan.FromSeconds(remainingSeconds);
		if (!CanReceivePushAt(targetTime.Hour))
		{
			return;
		}
		ScheduleLocalNotification(GetNotificationPrefix() + Nls.Str("행동력 충전 완료"), Nls.Str("전차의 행동력이 가득 찼습니다."), remainingSeconds);
	}

	private void UpdateTakeRubySubscriptionNotification()
	{
		G.Logger.InfoFormat($"{nameof(NotificationManager)}.{nameof(UpdateTakeRubySubscriptionNotification)}()");

		if (!G.Uc.GetUserConfigFlag(UserConfigFlag.AllowTakeRubySubscriptionPushNotification))
		{
			return;
		}

		var purchasedRubySubscription = G.Uc.GetRubySubscription(Clock.ServiceNow);
		if (purchasedRubySubscription == null)
		{
			return;
		}

		// The setting is expected as hour:minute; int.Parse throws if either part is missing or
		// not a number.
		string[] strTime = G.GameSettings.LocalPushTakeRubySubscriptionAlarmTime.Split(new char[] { ':' });
		int hour = int.Parse(strTime[0]);
		int minute = int.Parse(strTime[1]);
		if (!CanReceivePushAt(hour))
		{
			return;
		}

		// Today's reminder is set only while the current hour is before the alarm hour and the
		// reward can still be taken. With a 12:30 alarm, a pause at 12:10 schedules nothing for
		// today.
		if (Clock.ServiceNow.Hour < hour && G.Uc.CanTakeRubySubscriptionReward())
		{
			DateTime targetTime = Clock.ServiceNow.Date.AddHours(hour).AddMinutes(minute);
			ScheduleTakeRubySubscriptionNotification(targetTime);
		}

		// Then one reminder is set per day from tomorrow until midnight of the purchase date plus
		// the service days. With a 30-day service bought on day D, the last one falls on day D+29.
		DateTime nextTime = Clock.ServiceNow.Date.AddDays(1).AddHours(hour).AddMinutes(minute);
		DateTime endTime = G.Uc.Purchases[purchasedRubySubscription.PurchaseId].PurchaseTime.Date.AddDays(purchasedRubySubscription.PurchaseServiceDays);
		for (DateTime targetTime = nextTime; targetTime < endTime; targetTime = targetTime.AddDays(1))
		{
			ScheduleTakeRubySubscriptionNotification(targetTime);
		}
	}

	private void ScheduleTakeRubySubscriptionNotification(DateTime targetTime)
	{
		if (!CanReceivePushAt(targetTime.Hour))
		{
			return;
		}

		ScheduleLocalNotification(GetNotificationPrefix() + G.GameSettings.GetLocalPushTitleTakeRubySubscription(), G.GameSettings.GetLocalPushMessageTakeRubySubscription(), targetTime);
	}

	private void UpdateHordeRankingEndNotification()
	{
		G.Logger.InfoFormat($"{nameof(NotificationManager)}.{nameof(UpdateHordeRankingEndNotification)}()");

		if (!G.Uc.GetUserConfigFlag(UserConfigFlag.AllowHordeRankingEndPushNotification))
		{
			return;
		}

		if (G.Uc != null
			&& G.Uc.User.MaxStage >= GameRule.Data.HordeRequiredStageId)
		{
			string[] strTime = G.GameSettings.LocalPushHordeRankingEndAlarmTime.Split(new char[] { ':' });
			int hour = int.Parse(strTime[0]);
			int minute = int.Parse(strTime[1]);
			// The time uses today's date; if it has already passed, the DateTime overload returns
			// -1 and no reminder is set.
			DateTime targetTime = Clock.ServiceNow.Date.AddHours(hour).AddMinutes(minute);
			if (!CanReceivePushAt(targetTime.Hour))
			{
				return;
			}
			ScheduleLocalNotification(GetNotificationPrefix() + Nls.Str("도전의 땅 랭킹 종료 임박"), G.GameSettings.GetLocalPushMessageHordeRankingEnd(), targetTime);
		}
	}

	#region Private

	/// <summary>
	/// Only the Android manager's schedule is cleared here.
	/// </summary>
	private static void CancelLocalNotifications()
	{
		// Cancel all scheduled push notifications
		AndroidNotificationManager.instance.CancelAllLocalNotifications();
	}
	#endregion

	private static string GetNotificationPrefix()
	{
		// Dev builds get a title prefix so their notifications can be told apart.
		return CommonConst.IsDevApp ? "[DEV]" : string.Empty;
	}
}
