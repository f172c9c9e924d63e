/*
 * Fetches a list of event and notice pages from a server and shows them one at a time in a web
 * view inside a modal dialog. The static ProcessShowingNotice coroutine downloads and parses the
 * list, drops events the player hid for today, and opens the dialog with an Argument. OnShow then
 * builds the web view and loads the first page. Each close or "don't show" click moves to the next
 * page or hides the dialog, and _nextIdx stays one past the page on screen. Hiding an event is
 * stored in PlayerPrefs under a key made from its page URL, and it lasts only for the current
 * local date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 공지사항 다이얼로그.
/// </summary>
public class NoticeDialog : UiDialog
{
	/// <summary>
	/// Only Event pages can be hidden for the day; Notice pages cannot.
	/// </summary>
	private enum NoticeType
	{
		None,
		Event,
		Notice,
	}
	
	public GameObject WebViewTemplate;
	public UIButton DontShowButton;
	
	/// <summary>
	/// LoadNextUrl increments this after loading, so the page on screen is _nextIdx - 1.
	/// </summary>
	private int _nextIdx;
	/// <summary>
	/// True when the dialog was opened for a manual event check; the "don't show today" button then
	/// stays hidden.
	/// </summary>
	private bool _forceShowAllEvents;
	private List<NoticeData> _noticeList = new List<NoticeData>();
	private GameObject _webViewObject;
	private class NoticeData
	{
		public NoticeType Type;
		public string Url;
		public string Link;
	}
	private class Argument {
	    public bool ForceShowAllEvents;
	    public List<NoticeData> Notices;
	}
	/// <summary>
	/// Static guard so only one fetch-and-show sequence runs at a time. The coroutine clears it
	/// again on the error path, the blocked-dialog path and the normal end.
	/// </summary>
	private static bool _isBusy;

	/// <summary>
	/// Builds a new web view from the template under this dialog each time the dialog is shown, and
	/// OnHide destroys it. The insets come from a 1136x550 layout with a 44-unit header height.
	/// When the view asks to close, OnWebViewDone hides the whole dialog.
	/// </summary>
	private UniWebView InitWebView()
	{
		_webViewObject = NGUITools.AddChild(gameObject, WebViewTemplate);
		_webViewObject.SetActive(true);

		// 웹뷰 초기화
		var webView = _webViewObject.GetComponent<UniWebView>();
		const int width = 1136;
		const int height = 550;
		const int headerHeight = 44;

		webView.OnWebViewShouldClose += OnWebViewDone;
		webView.insets = Utility.GetWebViewInsets(width, height, 0, headerHeight);
		webView.EnableTouchEvent(false);

		return webView;
	}

	/// <summary>
	/// A null param keeps the previous list and index. The web view must exist before LoadNextUrl,
	/// because LoadNextUrl looks it up on _webViewObject.
	/// </summary>
	public override void OnShow(object param)
	{
		var arg = (Argument) param;
		if (arg != null) {
		    _noticeList = arg.Notices;
		    _forceShowAllEvents = arg.ForceShowAllEvents;
		    _nextIdx = 0;
		}

		// 웹뷰 초기화 및 데이터 로딩
		var webView = InitWebView();
		LoadNextUrl();

		// 이벤트 핸들러 등록
		webView.OnTouchEvent += OnTouchEvent;
	}

	/// <summary>
	/// Opens the Link of the page on screen in an outside browser. It reads _nextIdx - 1 because
	/// LoadNextUrl has already moved the index on. An empty link is ignored.
	/// </summary>
	private void OnTouchEvent(UniWebView webView)
	{
		var url = _noticeList[_nextIdx - 1].Link;
		G.Logger.InfoFormat("NoticeDialog.OnTouchEvent({0})", url);
		if (!string.IsNullOrEmpty(url)) {
			Application.OpenURL(url);
		}
	}

	/// <summary>
	/// Loads page _nextIdx, so callers must first check _nextIdx &lt; count, as the click handlers
	/// do. The button shows only for Event pages, and only outside manual mode.
	/// </summary>
	private void LoadNextUrl()
	{
		var noticeInfo = _noticeList[_nextIdx];
		DontShowButton.gameObject.SetActive(!_forceShowAllEvents && noticeInfo.Type == NoticeType.Event);

		var webView = _webViewObject.GetComponent<UniWebView>();
		webView.Load(noticeInfo.Url);
		_nextIdx++;
	}

	/// <summary>
	/// Unsubscribes before the object is destroyed, so no handler stays on the discarded web view.
	/// </summary>
	public override void OnHide()
	{
		// 이벤트 핸들러 등록 해제
		var webView = _webViewObject.GetComponent<UniWebView>();
		webView.OnTouchEvent -= OnTouchEvent;

		webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
		Destroy(_webViewObject);
	}

	/// <summary>
	/// For example, with three pages OnShow loads page 0 and sets the index to 1. The first click
	/// loads page 1 and the second loads page 2. The third click finds 3 &lt; 3 false and hides the
	/// dialog.
	/// </summary>
	public void OnCloseButtonClick()
	{
		if (_nextIdx < _noticeList.Count)
		{
			LoadNextUrl();
		}
		else
		{
			Hide();
		}
	}

	public void OnDontShowDialogButtonClick()
	{
		// Marks the page on screen, not the next one, as hidden for today, then moves on the same
		// way the close button does.
		SetDontShowNoticeForToday(_noticeList[_nextIdx - 1].Url, true);

		// 다음 페이지가 존재하면 표시
		if (_nextIdx < _noticeList.Count)
		{
			LoadNextUrl();
		}
		else
		{
			Hide();
		}
	}

	private static bool GetDontShowNoticeForToday(string url)
	{
		var today = DateTime.Now.Date.ToString("yyyyMMdd");
		var prefKey = GetDontShowNoticePrefKey(url);
		var lastDay = PlayerPrefs.GetString(prefKey);
		// True only if the stored value equals today's local date as yyyyMMdd. A missing key or an
		// earlier date gives false, so hiding ends at midnight.
		return (lastDay == today);
	}

	private static void SetDontShowNoticeForToday(string url, bool noShow)
	{
		var today = DateTime.Now.Date.ToString("yyyyMMdd");
		var prefKey = GetDontShowNoticePrefKey(url);
		// Writes null when noShow is false. Save is called at once so the choice is kept if the
		// app exits.
		PlayerPrefs.SetString(prefKey, noShow ? today : null);
		PlayerPrefs.Save();
	}

	private static string GetDontShowNoticePrefKey(string url)
	{
		// The key is built from the URL's hash code rather than from the URL text.
		string prefKey = "noti:" + url.GetHashCode();
		return prefKey;
	}

	public static IEnumerator ProcessShowingNotice(MonoBehaviour caller, bool forceShowEventsOnly = false)
	{
		return ProcessShowingNoticeInternal(caller, forceShowEventsOnly);
	}

	private static IEnumerator ProcessShowingNoticeInternal(MonoBehaviour caller, bool forceShowEventsOnly = false)
	{
        // Does nothing while busy, when there is no caller to run the wait coroutine, or in the
        // dev app.
        if (_isBusy || caller == null || CommonConst.IsDevApp)
        {
            yield break;
        }

	    _isBusy = true;

		// 데이터 로드 요청
	    string baseUrl = BuildSetting.IsPublicTarget ? "http://notice.example:10015" : G.ServerEndPoint.GetSimpleAuthServerUrl();
        string url = string.Format("{0}/API/GetEndingInfo.aspx?ssn=1002&market={1}&zone=1&lang={2}", baseUrl, (byte)CommonConst.MarketType, LocalizationManager.GetLangCode433());
        var www = new WWW(url);
		// Polls once per frame until the request finishes.
		while (!www.isDone)
		{
			yield return null;
		}

		// 에러 발생 시 그냥 종료 
		if (www.error != null)
		{
			G.Logger.WarnFormat("ShowNotice({0}) Failed - {1}", url, www.error);
			_isBusy = false;
			yield break;
		}

		List<NoticeData> notices = null;
		try
		{
			// 이벤트 정보 얻기
			var jsonText = JObject.Parse(www.text);
			// Event pages hidden for today are dropped unless forceShowEventsOnly is set, in which
			// case every event is kept.
			var jsonEventList = (JArray) jsonText["Event"]["List"];
			notices = jsonEventList
				.Where(json => forceShowEventsOnly || !GetDontShowNoticeForToday(json["URL"].ToString()))
				.Select(json => new NoticeData
				               {
					               Type = NoticeType.Event, 
                                   Url = json["URL"].ToString(), 
                                   Link = json["Link"].ToString()
				               })
				.ToList();

            // 공지사항 정보 얻기
            if (!forceShowEventsOnly)
            {
                // Notices are read only in normal mode and are never filtered by the daily hide.
                var jsonNoticeList = (JArray)jsonText["Notice"]["List"];
                notices.AddRange(jsonNoticeList.Select(json => new NoticeData
                                                               {
                                                                   Type = NoticeType.Notice,
                                                                   Url = json["URL"].ToString(),
                                                                   Link = json["Link"].ToString()
                                                               }));
            }
		}
		catch (Exception e)
		{
			// If parsing fails after the events were read, notices still holds those events and
			// they are shown. If it fails earlier, notices stays null and no dialog opens.
			UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.E_Fail), Nls.Str("오류"));
			G.Logger.Warn("ProcessShowingNoticeInternal got exception.", e);
		}

		// 이벤트가 하나라도 있으면 표시
		if (notices != null && notices.Any())
		{
			// forceShowEventsOnly is passed as ForceShowAllEvents, so a manual check hides the
			// don't-show button.
			var handle = G.UiManager.ShowModalRoot<NoticeDialog>(new Argument() {ForceShowAllEvents = forceShowEventsOnly, Notices = notices}, UiManager.ShowModalOption.BlackCurtain);
			if (handle == null)
			{
				// 백버튼이나 설정 버튼등으로 다이얼로그 진입이 막히는 경우
				_isBusy = false;
				yield break;
			}

			// Waits until the dialog hides, so _isBusy is cleared only after the player has closed
			// it.
			yield return caller.StartCoroutine(handle.WaitForHide());
		}
		else if (forceShowEventsOnly)
        {
            // 수동으로 이벤트를 보는 경우, 보여줄 이벤트가 없으면 별도로 알림으로 알림.
            UiMessageBox.ShowMessageBox(Nls.Str("진행 중인 이벤트가 없습니다."), Nls.Str("알림"));
        }

		_isBusy = false;
	}

    private bool OnWebViewDone(UniWebView webview)
    {
        Hide();
        // Returning true lets the web view close along with the dialog.
        return true;
    }
}
