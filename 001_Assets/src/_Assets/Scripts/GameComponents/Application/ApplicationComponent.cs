/*
 * Keeps the shared connection `G.Comm` running every frame. When it stops for a handled reason
 * outside LoginScene, the component records a localized error in `G.CommErrorMessage`, drops the
 * connection, kills all tweens and loads LoginScene. Requests go through `StartChannelSend`, which
 * tracks in-flight calls in `_callQueue`, shows the calling icon and input blocker, applies
 * user-context changes that arrive with replies, and shows error or purchase dialogs for negative
 * result codes. Error, exception and warning logs are forwarded to the reporters at most once a
 * minute per message text. A clock-jump check and app resume can stop or probe the connection, and
 * each resume runs a patch check that may quit the app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Message;
using Holoville.HOTween;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Core.Utility;
using Core.Message;

/// <summary>
/// 애플리케이션 최상위 로직. 통신 수신등 처리.
/// </summary>
public class ApplicationComponent : MonoBehaviour
{
	private static readonly ILog _logger = LogManager.GetLogger("Application");

	/// <summary>
	/// Calls waiting for a reply. `ChannelSend` adds each one before `SendRequest` and removes it
	/// afterwards, so `IsChannelBusy` and `OnDisable` see in-flight requests; `OnCommReset` empties
	/// it.
	/// </summary>
	private readonly List<Communicator.Call> _callQueue = new List<Communicator.Call>();
	/// <summary>
	/// Maps the exact log text to the UTC time it was last forwarded. Entries are only added or
	/// overwritten.
	/// </summary>
	private readonly Dictionary<string, DateTime> _lastReportErrorTimeMap = new Dictionary<string, DateTime>();

	/// <summary>
	/// On resume, a pause longer than this one minute triggers a liveness request.
	/// </summary>
	private static readonly TimeSpan kPauseTimeout = new TimeSpan(hours: 0, minutes: 1, seconds: 0);

	/// <summary>
	/// Number of `Update` frames between two wall-clock samples in `DetectClockSkew`.
	/// </summary>
	private const int kClockSkewDetectInterval = 30;
	/// <summary>
	/// A gap between samples larger than this, in either direction, counts as skew. Anything that
	/// stalls `Update` for that long is counted the same way.
	/// </summary>
	private static readonly TimeSpan kClockSkewDetectThreshold = TimeSpan.FromMinutes(30);

	/// <summary>
	/// 일시정지 시작 시간 (기본값은 DateTime.MinValue).
	/// </summary>
	private DateTime _pauseStartTime;

	/// <summary>
	/// 클럭 스큐를 검사하기 위한 프레임 카운트.
	/// </summary>
	private int _clockSkewDetectCount;

	/// <summary>
	/// 클럭 스큐를 검사하기 위해, 마지막으로 검사를 시도한 시간 (UTC).
	/// </summary>
	private DateTime _clockSkewDetectLastTime;

	protected void OnEnable()
	{
		Application.logMessageReceived += HandleLog;
	}

	protected void OnDisable()
	{
		Application.logMessageReceived -= HandleLog;

		if (_callQueue.Any())
		{
			_logger.Warn("Channel is still busy!");
			foreach (Communicator.Call x in _callQueue)
				_logger.Warn("- Message: " + x.Message.GetType().Name);
		}
	}

	protected void Update()
	{
		if (G.Comm != null)
		{
			G.Comm.Update(); // 통신 시스템을 갱신.

			// Only reason codes listed below leave the scene. For any other reason the connection
			// stays Stopped, so this block runs again each frame and only hides the UI.
			if (G.Comm.State == Communicator.StateType.Stopped)
			{
				G.UiManager.HideInputBlocker();
				G.UiManager.HideCallingIcon();

				switch (G.Comm.StopReason)
				{
					case Communicator.StopReasonType.ConnectTimeout:
						if (Application.loadedLevelName != "LoginScene")
						{
							G.CommErrorMessage = Nls.Str("네트워크 문제로 서버와의 접속이 끊어졌습니다.");
							// Clearing `G.Comm` stops this block from repeating on the next frame
							// before the scene load finishes.
							G.Comm = null;
							HOTween.Kill();
							Application.LoadLevel("LoginScene");
						}
						break;
					case Communicator.StopReasonType.Expired:
						if (Application.loadedLevelName != "LoginScene")
						{
							string message = Nls.Str("세션이 만료되어 접속 종료되었습니다.");
							if (!BuildSetting.IsPublicTarget)
								message += "\nCode:" + G.Comm.StateRefValue;
							G.CommErrorMessage = message;

							G.Comm = null;
							HOTween.Kill();
							Application.LoadLevel("LoginScene");
						}
						break;
					case Communicator.StopReasonType.Mismatched:
					case Communicator.StopReasonType.InvalidVersion:
						if (Application.loadedLevelName != "LoginScene")
						{
							G.CommErrorMessage = Nls.Str("클라이언트 정보가 일치하지 않아 접속 종료되었습니다.");
							G.Comm = null;
							HOTween.Kill();
							Application.LoadLevel("LoginScene");
						}
						break;
					case Communicator.StopReasonType.Kicked:
						if (Application.loadedLevelName != "LoginScene")
						{
							// For Kicked, `StateRefValue` carries the kick reason. A reason not
							// matched below leaves `G.CommErrorMessage` as it was, but the client
							// still returns to LoginScene.
							var kickReason = (KickedReason)G.Comm.StateRefValue;
							if (kickReason == KickedReason.SessionInvalidated)
							{
								G.CommErrorMessage = Nls.Str("다른 장치에서 로그인해 접속 종료되었습니다.");
								// The saved auth is reset only when another device's login
								// invalidated this session.
								StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(AuthType.Garage));
							}
							else if (kickReason == KickedReason.UnderInspection)
							{
								G.CommErrorMessage = Nls.Str("서버 점검으로 접속이 끊어졌습니다.");
							}
							else if (kickReason == KickedReason.Exception)
							{
								G.CommErrorMessage = Nls.Str("서버 내부 오류로 접속이 끊어졌습니다.");
							}
							else if (kickReason == KickedReason.PacketInconsistent)
							{
								G.CommErrorMessage = Nls.Str("패킷 정의가 일치하지 않아 접속이 끊어졌습니다.");
							}
							else if (kickReason == KickedReason.DisconnectedByAdmin)
							{
								G.CommErrorMessage = Nls.Str("운영자에 의해 접속 종료 처리되었습니다.");
							}
							else if (kickReason == KickedReason.GagedByAdmin)
							{
								G.CommErrorMessage = Nls.Str("운영자에 의해 제재 처리되었습니다.");
							}

							G.Comm = null;
							HOTween.Kill();
							Application.LoadLevel("LoginScene");
						}
						break;
				}
			}
		}

		DetectClockSkew();
	}

	/// <summary>
	/// 클럭 스큐 (서버와 클라이언트간 시간 이상) 검사.
	/// </summary>
	private void DetectClockSkew()
	{
		// A count of 0 means the check is unarmed. Arming records the time and starts the 30-frame
		// countdown. Trace: call 1 sets 30, calls 2–30 count down to 1, and call 31 compares, so
		// one comparison happens per 30 frames.
		if (_clockSkewDetectCount == 0)
		{
			_clockSkewDetectCount = kClockSkewDetectInterval;
			_clockSkewDetectLastTime = DateTime.UtcNow;
			return;
		}

		if (_clockSkewDetectCount == 1)
		{
			// `Duration()` makes a backwards clock change count as much as a forward one.
			TimeSpan clockSkew = (DateTime.UtcNow - _clockSkewDetectLastTime).Duration();
			if (clockSkew > kClockSkewDetectThreshold)
			{
				_logger.WarnFormat("Clock skewed: Duration={0}", clockSkew);

				if (G.Comm != null)
					G.Comm.Stop(Communicator.StopReasonType.Expired);

				// After reporting, the next frame re-arms with a fresh baseline instead of
				// re-reporting against the old one.
				_clockSkewDetectCount = 0;
			}
			else
			{
				_clockSkewDetectCount = kClockSkewDetectInterval;
				_clockSkewDetectLastTime = DateTime.UtcNow;
			}
		}
		else
		{
			--_clockSkewDetectCount;
		}
	}

	private void HandleLog(string logString, string stackTrace, LogType type)
	{
		// An unseen message defaults to `MinValue`, so its first occurrence always passes the
		// one-minute gate.
		DateTime lastReportErrorTime = _lastReportErrorTimeMap.GetValueOrDefault(logString, DateTime.MinValue);
		if ((DateTime.UtcNow - lastReportErrorTime).TotalMinutes >= 1)
		{
			if (type == LogType.Error || type == LogType.Exception)
			{
				ClientErrorReporter.SetContext(GenerateErrorReportContext());
				ClientErrorReporter.Report(logString, stackTrace);
			}

			if (type == LogType.Error || type == LogType.Exception)
				G.ActivityLogger.LogException(logString, warnOrError: true);
			else if (type == LogType.Warning)
				G.ActivityLogger.LogException(logString, warnOrError: false);

			// The timestamp is stored for every log type, including plain logs that forwarded
			// nothing, so those are gated too.
			_lastReportErrorTimeMap[logString] = DateTime.UtcNow;
		}
	}

	/// <summary>
	/// Builds a small JSON object by hand, such as
	/// `{"Time":12.5,"TimeSinceLevelLoad":3.2,"Scene":"LoginScene"}`. Optional keys are added only
	/// when the related global is set. Any exception yields "{}" so the report still goes out.
	/// </summary>
	private string GenerateErrorReportContext()
	{
		try
		{
			var sb = new System.Text.StringBuilder();

			sb.Append("{");
			sb.AppendFormat("\"Time\":{0}", Time.realtimeSinceStartup);
			sb.AppendFormat(",\"TimeSinceLevelLoad\":{0}", Time.timeSinceLevelLoad);
			sb.AppendFormat(",\"Scene\":\"{0}\"", Application.loadedLevelName);
			if (G.ActivePageNavigator != null && !string.IsNullOrEmpty(G.ActivePageNavigator.CurrentPageName))
				sb.AppendFormat(",\"Page\":\"{0}\"", G.ActivePageNavigator.CurrentPageName);
			if (G.UiManager != null && G.UiManager.GetLastModalHandle() != null)
				sb.AppendFormat(",\"Dialog\":\"{0}\"", G.UiManager.GetLastModalHandle().Dialog.GetType().Name);
			if (G.GameContext != null)
				sb.AppendFormat(",\"GameStageId\":{0}", G.GameContext.StageId);
			sb.Append("}");

			return sb.ToString();
		}
		catch (Exception)
		{
			return "{}";
		}
	}

	public bool IsChannelBusy
	{
		get { return _callQueue.Any(); }
	}

	/// <summary>
	/// Callers yield on the returned coroutine. It ends only after any error or purchase dialog has
	/// closed, and `call.Reply` is never null at that point.
	/// </summary>
	public Coroutine StartChannelSend(Communicator.Call call, SendOption sendOption)
	{
		return StartCoroutine(ChannelSend(call, sendOption));
	}

	private IEnumerator ChannelSend(Communicator.Call call, SendOption sendOption)
	{
		if (G.Comm == null)
		{
			// Without a connection the call fails at once with code -100, and no UI is shown.
			call.Reply = new Reply(-100);
		}
		else
		{
			_callQueue.Add(call);

			G.UiManager.ShowCallingIcon();

			// `SendOption` is a bit set, and each flag is tested with a mask. The blocker is
			// skipped only when `NoInputBlocking` is set.
			if ((sendOption & SendOption.NoInputBlocking) == 0)
				G.UiManager.ShowInputBlocker();

			yield return StartCoroutine(G.Comm.SendRequest(call));

			if ((sendOption & SendOption.NoInputBlocking) == 0)
				G.UiManager.HideInputBlocker();

			G.UiManager.HideCallingIcon();

			_callQueue.Remove(call);

			if (call.Reply == null)
			{
				if ((sendOption & SendOption.NoErrorDialog) == 0)
					yield return StartCoroutine(UiMessageBox.ShowMessageBox("Reply == Null", Nls.Str("오류")).WaitForHide());

				// A missing reply becomes -100 so callers can always read `Reply.Code`.
				call.Reply = new Reply(-100);
			}
			else
			{
				// Piggybacked user-context changes are applied in array order, one at a time,
				// before any error handling. They are applied even when the code is negative.
				if (call.Reply.AdditionalMessages != null)
				{
					if ((sendOption & SendOption.NoInputBlocking) == 0)
						G.UiManager.ShowInputBlocker();

					MessageBase[] additionalMessages = call.Reply.AdditionalMessages;
					for (int i = 0; i < additionalMessages.Length; i++)
					{
						MessageBase msg = additionalMessages[i];
						var userContextChange = msg as PcUserContextChange;
						if (userContextChange != null)
							yield return StartCoroutine(G.ApplyUserContextChange(userContextChange.UserContextChange));
					}

					if ((sendOption & SendOption.NoInputBlocking) == 0)
						G.UiManager.HideInputBlocker();
				}

				// Negative codes are errors. With `NoErrorDialog` set, the caller handles them
				// silently.
				if (call.Reply.Code < 0 && (sendOption & SendOption.NoErrorDialog) == 0)
				{
					if ((sendOption & SendOption.NoPurchaseInductionDialog) == 0)
					{
						int inductionId = 0;
						switch ((ResultCode)call.Reply.Code)
						{
							case ResultCode.NotEnoughGeoleGold:
								inductionId = EidTable.ShopProduct.RefillStamina;
								break;
							case ResultCode.NotEnoughGold:
								inductionId = EidTable.ShopProduct.Gold;
								break;
							default:
								break;
						}

						// When a purchase dialog was shown, the generic error box is skipped.
						// `PurchaseInduced` is set only if the dialog returned true.
						if (inductionId != 0)
						{
							UiDialogHandle h = PurchaseInductionDialog.Show(inductionId);
							yield return StartCoroutine(h.WaitForHide());

							// 결제 유도창에서 구매를 시도 했을 경우.
							if (h.ReturnValue != null && (bool)h.ReturnValue)
								call.PurchaseInduced = true;

							yield break;
						}
					}

					yield return StartCoroutine(UiMessageBox.ShowMessageBox(((ResultCode)call.Reply.Code).ToLocaleString(), Nls.Str("오류")).WaitForHide());
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// 실패에도 불구하고 응답을 받지 않는 (예: 클라 로그, 채널 UI 정보 공유) 메시지를 보낸다.
	/// </summary>
	public void SendSimpleAndForget(Communicator.Call call)
	{
		// Bypasses `_callQueue`, the calling icon and the input blocker, so `IsChannelBusy` does
		// not see these sends.
		StartCoroutine(G.Comm.SendSimple(call));
	}

	protected void OnApplicationPause(bool pauseStatus)
	{
		_logger.InfoFormat("OnApplicationPause({0})", pauseStatus);

		if (pauseStatus)
		{
			// Local time is used on both sides of the comparison, so the measured span stays
			// consistent.
			_pauseStartTime = DateTime.Now;
		}
		else
		{
			// `MinValue` marks "no pause recorded", so a resume without a preceding pause skips
			// the liveness check.
			if (_pauseStartTime != DateTime.MinValue && DateTime.Now - _pauseStartTime > kPauseTimeout && G.Comm != null)
			{
				_logger.Info("RequestCheckLiveness on OnApplicationPause");
				G.Comm.RequestCheckLiveness();
			}

			if (!BuildSetting.Is433Target && Facebook.Unity.FB.IsInitialized)
				Facebook.Unity.FB.ActivateApp();

			if (SA_Singleton<GooglePlayManager>.HasInstance && GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
				StartCoroutine(G.SocialPlatformManager.ResetSavedAuth(AuthType.GooglePlay));

			_pauseStartTime = DateTime.MinValue;

			// The patch check runs on every resume, until one check has decided to quit.
			StartCoroutine(ProcessCheckPatch());
		}
	}

	protected void OnApplicationQuit()
	{
		_logger.Info("OnApplicationQuit");

		// The logout is sent only while Connected. It is not awaited, because it relies on the
		// connection's own update during shutdown.
		if (G.Comm != null && G.Comm.State == Communicator.StateType.Connected)
		{
			_logger.Info("Send Logout on OnApplicationQuit");

			// NOTE: 어짜피 application이 끝날 것이기 때문에, 통신의 Update에 의존한다.
			StartCoroutine(G.Comm.SendSimple(new Communicator.Call(new PcLogout())));
		}
	}

	/// <summary>
	/// 점검이 이미 진행되어 앱을 중지한 상황인지 여부.
	/// </summary>
	private bool _patchCheckedAndWillStop = false;

	/// <summary>
	/// `PatchUtility` fills `patchInfo`, which starts as Ok. Maintenance and AppUpdate both show a
	/// notice, open `Url` if it is set, and quit. Other codes do nothing.
	/// </summary>
	private IEnumerator ProcessCheckPatch()
	{
		if (_patchCheckedAndWillStop)
			yield break;

		PatchInfo patchInfo = new PatchInfo
							  {
								  Code = PatchStatusCode.Ok,
								  Message = string.Empty,
								  Url = string.Empty
							  }; // 패치 신규인 상황.

		// 패치 정보 확인.
		yield return StartCoroutine(PatchUtility.ProcessCheckPatchInfo(patchInfo));

		if (patchInfo.Code == PatchStatusCode.Maintenance || patchInfo.Code == PatchStatusCode.AppUpdate)
		{
			// The flag is set before the dialog, so a resume while the dialog is open does not
			// start a second check.
			_patchCheckedAndWillStop = true;

			string msg = patchInfo.Message;
			if (patchInfo.GlobalMessage != null)
			{
				// `GlobalMessage` is expected as
				// `{"maintenance"|"marketUpdate":{"messages":{"<language>":"text"}}}`. Text for
				// the current language replaces `patchInfo.Message`. If both are empty, "Code:
				// <code>" is shown.
				var json = JObject.Parse(patchInfo.GlobalMessage);

				switch (patchInfo.Code)
				{
					case PatchStatusCode.Maintenance:
						{
							JToken root;
							if (json.TryGetValue("maintenance", out root))
							{
								json = JObject.Parse(root.ToString());

								JToken messages;
								if (json.TryGetValue("messages", out messages))
								{
									json = JObject.Parse(messages.ToString());

									JToken tokenMessage;
									if (json.TryGetValue(LocalizationManager.GetLanguage(), out tokenMessage))
										msg = tokenMessage.ToString();
								}
							}
						}
						break;
					case PatchStatusCode.AppUpdate:
						{
							JToken root;
							if (json.TryGetValue("marketUpdate", out root))
							{
								json = JObject.Parse(root.ToString());

								JToken messages;
								if (json.TryGetValue("messages", out messages))
								{
									json = JObject.Parse(messages.ToString());

									JToken tokenMessage;
									if (json.TryGetValue(LocalizationManager.GetLanguage(), out tokenMessage))
										msg = tokenMessage.ToString();
								}
							}
						}
						break;
				}
			}

			UiDialogHandle dlg = UiMessageBox.ShowMessageBox(string.IsNullOrEmpty(msg) ? "Code: " + patchInfo.Code : msg, Nls.Str("알림"), null);
			yield return StartCoroutine(dlg.WaitForHide());

			if (!string.IsNullOrEmpty(patchInfo.Url))
				Application.OpenURL(patchInfo.Url);
			Application.Quit();
		}
	}

	public void OnCommReset()
	{
		// Coroutines still running later call `Remove` on the cleared list, which has no effect.
		_callQueue.Clear();
	}

	protected void OnHackDetected(string msg)
	{
		// Expects "code|info", so "3|speed" gives code 3 and info "speed". A '|' at index 0, or no
		// '|', makes the whole string the info. A non-numeric code leaves `hackType` as 0.
		int index = msg.IndexOf('|');
		int hackType = 0;
		string hackInfo = string.Empty;
		if (index > 0)
		{
			int.TryParse(msg.Substring(0, index), out hackType);
			hackInfo = msg.Substring(index + 1);
		}
		else
		{
			hackInfo = msg;
		}

		_logger.InfoFormat("HackDetected Code={0} Info={1}", hackType, hackInfo);

		if (G.Comm != null)
		{
			var pcReportBadAction = new PcReportBadAction
			{
				BadActionType = BadActionType.HackDetected,
				Code = hackType,
				Info = hackInfo
			};
			G.ApplicationComponent.StartCoroutine(G.Comm.SendSimple(new Communicator.Call(pcReportBadAction)));
		}

		// The app quits once the box is answered, whatever the answer, and whether or not the
		// report could be sent.
		UiMessageBox.ShowMessageBox(Nls.Str("불법 프로그램이 발견되어 앱을 종료합니다.") + string.Format("\nCode={0} Info={1}", hackType, hackInfo), Nls.Str("오류"), question =>
		{
			Application.Quit();
		});
	}
}
