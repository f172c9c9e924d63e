/*
 * Sends install-attribution and app-event data to the MATSDK measurement binding and to Facebook
 * app events, but only when BuildSetting.Is433Target is set. Awake starts Facebook initialization
 * and sets up MATSDK. When Facebook reports ready, its callback turns on Facebook event logging in
 * MATSDK, measures a session and asks for deferred app link data. That data is logged and its URL
 * handed to MATSDK. Resuming from pause measures another session. The public Send methods are
 * called by game code: milestone events go to both services, while purchases go only to MATSDK.
 */
using UnityEngine;

public class MobileAppTracker : MATSDK.MATDelegate
{
	private void Awake()
	{
		// Facebook init runs even when the build flag is off; the completion callback checks the
		// flag again before doing any MATSDK work.
		Facebook.Unity.FB.Init(new Facebook.Unity.InitDelegate(OnFacebookInitComplete));
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATBinding.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
			MATSDK.MATBinding.SetDelegate(true);
			return;
		}
	}

	private void OnFacebookInitComplete()
	{
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATBinding.SetFacebookEventLogging(true, false);
			MATSDK.MATBinding.MeasureSession();
			// Requested from the init callback so the Facebook mobile API is called only after
			// initialization has finished.
			Facebook.Unity.FB.Mobile.FetchDeferredAppLinkData(DeepLinkCallback);
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Unity passes false when the app returns to the foreground, so each resume counts as a
		// new session.
		if (BuildSetting.Is433Target && !pauseStatus)
		{
			MATSDK.MATBinding.MeasureSession();
		}
	}

	public void SendEventCreateUser()
	{
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATEvent mATEvent = new MATSDK.MATEvent("Nickname");
			MATSDK.MATBinding.MeasureEvent(mATEvent);
			// Facebook init is asynchronous, so an event sent before it completes reaches MATSDK
			// only.
			if (Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.LogAppEvent("Nickname");
			}
		}
	}

	public void SendEventLogin()
	{
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATEvent mATEvent = new MATSDK.MATEvent("Login");
			MATSDK.MATBinding.MeasureEvent(mATEvent);
			if (Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.LogAppEvent("Login");
			}
		}
	}

	public void SendEventTutorialStart()
	{
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATEvent mATEvent = new MATSDK.MATEvent("TutorialStart");
			MATSDK.MATBinding.MeasureEvent(mATEvent);
			if (Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.LogAppEvent("TutorialStart");
			}
		}
	}

	public void SendEventTutorialEnd()
	{
		if (BuildSetting.Is433Target)
		{
			MATSDK.MATEvent mATEvent = new MATSDK.MATEvent("TutorialEnd");
			MATSDK.MATBinding.MeasureEvent(mATEvent);
			if (Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.LogAppEvent("TutorialEnd");
			}
		}
	}

	public void SendEventPurchase(InAppPurchaseTemplate purchase, string currencyCode, double price)
	{
		if (BuildSetting.Is433Target)
		{
			GameCommon.Data.ShopProduct shopProduct = GameCommon.Data.ShopProduct.Table[purchase.ProductId];
			MATSDK.MATEvent mATEvent = new MATSDK.MATEvent("purchase");
			// Quantity is the shop product's Value found by ProductId, not a count of one.
			mATEvent.quantity = shopProduct.Value;
			mATEvent.revenue = price;
			mATEvent.currencyCode = currencyCode;
			mATEvent.advertiserRefId = purchase.ReceiptKey;
			mATEvent.receipt = purchase.ReceiptJson;
			mATEvent.receiptSignature = purchase.ReceiptEncrypted;
			MATSDK.MATBinding.MeasureEvent(mATEvent);
		}
	}

	private void DeepLinkCallback(Facebook.Unity.IAppLinkResult result)
	{
		if (result == null)
		{
			return;
		}
		// Null fields are logged as empty text so every field still appears in the log.
		G.Logger.InfoFormat("Facebook Deep Link Callback result.Error: {0}", result.Error ?? string.Empty);
		G.Logger.InfoFormat("Facebook Deep Link Callback result.RawResult: {0}", result.RawResult ?? string.Empty);
		G.Logger.InfoFormat("Facebook Deep Link Callback result.Url: {0}", result.Url ?? string.Empty);
		G.Logger.InfoFormat("Facebook Deep Link Callback result.TargetUrl: {0}", result.TargetUrl ?? string.Empty);
		G.Logger.InfoFormat("Facebook Deep Link Callback result.Ref: {0}", result.Ref ?? string.Empty);
		if (result.Extras != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<string, object> extra in result.Extras)
			{
				G.Logger.InfoFormat("Facebook Deep Link Callback result.Extras: Key({0}), Value({1})", extra.Key, extra.Value);
			}
		}
		else
		{
			G.Logger.Info("Facebook Deep Link Callback result.Extras: null");
		}
		// Url takes priority over TargetUrl; if both are null or empty, no deep link is set.
		if (!string.IsNullOrEmpty(result.Url))
		{
			MATSDK.MATBinding.SetDeepLink(result.Url);
		}
		else if (!string.IsNullOrEmpty(result.TargetUrl))
		{
			MATSDK.MATBinding.SetDeepLink(result.TargetUrl);
		}
	}
}
