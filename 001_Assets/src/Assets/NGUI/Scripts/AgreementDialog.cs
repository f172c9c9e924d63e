/*
 * Shows a terms-agreement dialog. OnShow fills the title labels, disables every agreement button
 * and starts a coroutine. The coroutine requests a JSON document, picks the entries named by the
 * argument's Infos and opens one web view per entry, then enables the buttons. The dialog hides
 * with true once every button has been clicked, with false if the request or the JSON parsing
 * fails, and with null when a web view asks to close. OnHide destroys the web views and clears the
 * busy flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Core.Utility;

using GameCommon;
using GameCommon.Data;

using UnityEngine;
using System.Collections;
using GameCommon.Message;


using Newtonsoft.Json.Linq;

public class AgreementDialog : UiDialog
{
    public class Argument
    {
        public string[] Titles;
        public string[] Infos;
    }

    public GameObject WebViewTemplate;
    public UILabel[] TitleLabels;
    public UIButton[] AgreementButtons;
    public int WebViewWidth;

    List<GameObject> _webViewObjects;
    bool _isBusy = false;

    public override void OnShow(System.Object param)
    {
        // The cast throws if param is some other type; a null argument closes the dialog at once
        // with a null result.
        var webViewArgument = (Argument)param;
        if (webViewArgument == null)
        {
            Hide(null);
            return;
        }

        // Titles needs at least as many entries as TitleLabels has; any extra titles are ignored.
        for (var i = 0; i < TitleLabels.Length; i++)
            TitleLabels[i].text = webViewArgument.Titles[i];

        // The buttons stay disabled until the web views exist, so the user cannot agree before the
        // content has been requested.
        foreach (var b in AgreementButtons)
        {
            b.isEnabled = false;
        }



        StartCoroutine(ProcessShow(webViewArgument.Infos));
    }



    
    IEnumerator ProcessShow(string[] infos)
    {        
        // A second call while a run is in progress returns without doing anything.
        if (_isBusy)
            yield break;
        
        _isBusy = true;
        yield return StartCoroutine(ProcessShowInternal(infos));
        _isBusy = false;
    }
    

    IEnumerator ProcessShowInternal(string[] infos)
    {

        
        var url = BuildSetting.IsPublicTarget ? "http://notice.example:10015" : G.ServerEndPoint.GetSimpleAuthServerUrl();
        // The market type is cast to byte, so it is formatted as a plain number in the query
        // string.
        var requestUrl = string.Format("{0}/API/GetTermsInfo.aspx?ssn=1002&market={1}&zone=1", url, (byte)CommonConst.MarketType);
        var www = new WWW(requestUrl);
        yield return www;
        if (www.error != null)
        {
            G.Logger.WarnFormat("ShowAgreement({0}) Failed - {1} ", requestUrl, www.error);
            Hide(false);
            yield break;
        }
        
        var success = true;
        var workList = new List<string>();
        
        try
        {
            G.Logger.Info("ShowAgreement(www.text): " + www.text);
            var j = JObject.Parse(www.text);
            G.Logger.Info("ShowAgreement(jsonText): " + j);
            // Each string in infos is a key into the response object. A missing key yields a null
            // token whose ToString throws, and that is caught below, so one missing key fails the
            // whole dialog.
            workList.AddRange(infos.Select(info => j[info].ToString()));
         }
         catch (Exception ex)
        {
            G.Logger.WarnFormat("ShowAgreement Json Failed", ex);
            success = false;
            
        }

        // On failure the error box must be closed by the user before the dialog hides with false.
        if (success == false)
        {
            var dialogHandle = UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.GameCommonError), Nls.Str("오류"));
            yield return StartCoroutine(dialogHandle.WaitForHide());
            Hide(false);
            yield break;
        }



        _webViewObjects = new List<GameObject>();
        // Views are spaced 442 apart: with two entries the offsets are -221 and 221, and with one
        // entry the offset is 0.
        var offsetX = workList.Count > 1 ? -221 : 0;

        foreach (var buffer in workList)
        {
            _webViewObjects.Add(LoadWebView(WebViewWidth, 250, offsetX, 10, buffer));
            offsetX += 442;
        }

        // Each check sprite is reset to its off state as its button becomes clickable.
        foreach (var b in AgreementButtons)
        {
            b.isEnabled = true;
            Utility.FindChildComponent<UISprite>(b, "CheckedSprite").spriteName = "Speed_Check_Off";
        }
    }

    GameObject LoadWebView(int width, int height, int offsetX, int offsetY, string url)
    {
        var go = NGUITools.AddChild(this.gameObject, WebViewTemplate);
        go.SetActive(true);
        var webview = go.GetComponent<UniWebView>();
        // Any web view asking to close hides the whole dialog through OnWebViewDone.
        webview.OnWebViewShouldClose += OnWebViewDone;
        webview.insets = Utility.GetWebViewInsets(width, height, offsetX, offsetY);
        webview.EnableTouchEvent(true);
        webview.Load(url); 
        
        return go;
    }

    public void OnAgreementButtonClick(GameObject sender)
    {
        // The clicked button is disabled and its check is shown, so the disabled state marks it as
        // agreed.
        var b = sender.GetComponent<UIButton>();
        b.isEnabled = false;
        Utility.FindChildComponent<UISprite>(sender, "CheckedSprite").spriteName = "Speed_Check_On";
        

        if (AgreementButtons.All(b1 => !b1.isEnabled))
            Hide(true);
    }

    public override void OnHide()
    {
        // The fallback list covers a hide that happens before ProcessShowInternal has created the
        // views.
        foreach (var go in _webViewObjects ?? new List<GameObject>())
            DestroyWebView(go);

         _webViewObjects = null;
         // Clearing the flag here lets a later OnShow start a fresh request even if the previous
         // run never reached its own reset.
         _isBusy = false;
    }

    static void DestroyWebView(GameObject go)
    {
        if (go == null)
            return;

        var webview = go.GetComponent<UniWebView>();
        webview.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        Destroy(go);
    }

    bool OnWebViewDone(UniWebView webview)
    {
        Hide(null);
        return true;
    }
}
