/*
 * Shows the support page in an embedded web view while the dialog is open. OnShow instantiates the
 * web view from a template, builds a URL carrying platform, version, user and device parameters,
 * and loads it. OnHide hides and destroys that instance, and a close request from the page hides
 * the dialog.
 */
using UnityEngine;

public class CustomerServiceDialog : UiDialog
{
	public GameObject WebViewTemplate;
	private GameObject _webViewObject;

	private UniWebView InitWebView()
	{
		_webViewObject = NGUITools.AddChild(gameObject, WebViewTemplate);
		_webViewObject.SetActive(true);

		var webView = _webViewObject.GetComponent<UniWebView>();
		webView.OnWebViewShouldClose += OnWebViewDone;
		// The insets depend on the dialog's local y at show time; for example, y = 30 gives a last
		// argument of 50.
		webView.insets = Utility.GetWebViewInsets(1180, 450, 0, 20 + (int)transform.localPosition.y);
		webView.EnableTouchEvent(true);

		return webView;
	}

	public override void OnShow(object param)
	{
		var webView = InitWebView();
		webView.Load(GetUrl());
	}

	private static string GetUrl()
	{
		// Each value is URL-escaped before it is appended as a query parameter, and the market
		// type is sent as its numeric byte value.
		var common = string.Format("&platform={0}&game_ver={1}", (byte)CommonConst.MarketType, WWW.EscapeURL(CommonConst.VersionString));
		var user = string.Format("&user_app_id={0}&user_nickname={1}", WWW.EscapeURL(G.AuthId), WWW.EscapeURL(G.Uc.User.Name));
		var device = string.Format("&device_info={0}&os_ver={1}", WWW.EscapeURL(SystemInfo.deviceModel), WWW.EscapeURL(SystemInfo.operatingSystem));

		return "https://cs.support.example/global/faq/topFaq.jsp?game_name=YOUR_GAME_ID" + common + user + device;
	}

	public override void OnHide()
	{
		// No web view exists before OnShow has run or after an earlier OnHide cleared the field.
		if (_webViewObject == null)
		{
			return;
		}

		var webView = _webViewObject.GetComponent<UniWebView>();
		webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);

		Destroy(_webViewObject);
		_webViewObject = null;
	}

	private bool OnWebViewDone(UniWebView webview)
	{
		Hide(null);
		return true;
	}
}
