/*
 * Modal dialog that shows a character's slot and name and opens an embedded web view on that
 * character's forum board. Show checks the id and opens the dialog. OnShow fills the labels,
 * builds the board URL from the build target, the current user and the language, and then creates
 * the web view. OnHide tears the web view down, and a close request from the page hides the
 * dialog.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class CharacterWebBoardDialog : UiDialog
{
	public GameObject WebViewTemplate;
	public UILabel CaptionLabel;
	public PrefabInstance CharacterSlot;
	public UILabel NameLabel;
	GameObject _webViewObject;

	public class Argument
	{
		public int CharacterId;
	}

	/// <summary>
	/// Returns null after a warning message box when no character has this id, so callers must
	/// accept a null handle.
	/// </summary>
	public static UiDialogHandle Show(int characterId)
    {
        var character = GameCommon.Data.Character.Table.TryGet(characterId);
        if (character == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str(@"해당 캐릭터를 찾을 수 없습니다."), Nls.Str(@"경고"));
            return null;
        }
		var argument = new CharacterWebBoardDialog.Argument
		{
			CharacterId = characterId
		};

		return G.UiManager.ShowModalRoot<CharacterWebBoardDialog>(argument, UiManager.ShowModalOption.BlackCurtain);
	}

	public override void OnShow(object param)
	{
		var argument = (Argument)param;
		// A missing argument or an unknown character hides the dialog before any web view is
		// created.
		if (argument == null)
		{
			Hide();
			return;
		}

        var character = Character.Table.TryGet(argument.CharacterId);
        if (character == null)
        {
            Hide();
            return;
        }

		CharacterSlot.GetInstance().GetComponent<CharacterSlot>().CharacterId = argument.CharacterId;
		NameLabel.text = character.Name;

        var webboardUrl = GetCharacterBoardUrl(character);
        Debug.Log("WebboardUrl: " + webboardUrl);
        InitWebView(webboardUrl);
	}

	UniWebView InitWebView(string url)
	{
		// 웹뷰 열기
		_webViewObject = NGUITools.AddChild(gameObject, WebViewTemplate);
		_webViewObject.SetActive(true);
		var webView = _webViewObject.GetComponent<UniWebView>();
		// The close handler hides the whole dialog, which in turn destroys this web view through
		// OnHide.
		webView.OnWebViewShouldClose += OnWebViewDone;
		// The insets depend on this dialog's local y position minus 20, so moving the dialog
		// shifts the web view area.
		webView.insets = Utility.GetWebViewInsets(1000, 450, 0, (int)transform.localPosition.y - 20);
		webView.EnableTouchEvent(true);
		webView.Load(url);

        return webView;
	}

	public override void OnHide()
	{
        // Null when OnShow exited early or the dialog was already hidden, so a repeated hide does
        // nothing.
        if (_webViewObject == null)
            return;

        var webView = _webViewObject.GetComponent<UniWebView>();
        webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
        Destroy(_webViewObject);
        _webViewObject = null;
	}

    /// <summary>
    /// Get webboard url
    /// </summary>
    /// <param name="character">캐릭터 정보</param>
    /// <returns>url</returns>
    string GetCharacterBoardUrl(Character character)
    {
        // With no user context or an empty name, the URL carries an empty nick and the level
        // string "Lv.0".
        var userName = string.Empty;
        var userLevel = 0;
        if (G.Uc != null && !string.IsNullOrEmpty(G.Uc.User.Name))
        {
            userName = G.Uc.User.Name;
            userLevel = G.Uc.User.Level;
        }

        var forumAddress = BuildSetting.IsPublicTarget ? "http://unitforum.example:10075/forum/list" : "http://ts-unitforum.example:10075/forum/list";
        // Both the board address and midx follow BuildSetting.IsPublicTarget: midx is 8 for the
        // public build and 7 otherwise.
        var midx = BuildSetting.IsPublicTarget ? 8 : 7;
        int baseCharacterId = EidHelper.GetBaseCharacterId(character.Id) - 1;
        var languageCode = LocalizationManager.GetLangKey().ToLower();
        // The language code is lowercased, then cut to two letters unless it starts with "zh";
        // "en-us" becomes "en" while "zh-tw" stays whole.
        if (!languageCode.StartsWith("zh"))
            languageCode = languageCode.Substring(0, 2);

        return GetUnitForumURL(forumAddress, 1002, midx, 1, baseCharacterId, 0, G.Uid, userName, string.Format("Lv.{0}", userLevel), 1, languageCode);
    }


    /// <param name="url">forum URL</param>
    /// <param name="ssn">고정값</param>
    /// <param name="midx">빌드에 따른, 고정값(유닛운영기 : 8, 유닛개발기 : 7)</param>
    /// <param name="widx">고정값</param>
    /// <param name="c1code">기본 캐릭터 번호 - 1</param>
    /// <param name="c2code">고정값</param>
    /// <param name="gusn">유저ID</param>
    /// <param name="nick">유저닉네임</param>
    /// <param name="level">레벨</param>
    /// <param name="unitstat">고정값</param>
    /// <param name="lang">다국어코드</param>
    /// <returns>게시판url</returns>
    static string GetUnitForumURL(string url, int ssn, int midx, int widx, int c1code, int c2code, int gusn, string nick, string level, int unitstat, string lang)
    {
        // The fingerprint hashes ssn, gusn, nick, level and unitstat joined with no separators.
        // For example, 1002, 12345, "Ann", "Lv.10" and 1 give the string "100212345AnnLv.101". The
        // nick is hashed raw but escaped in the query string.
        var md5 = CalculateMd5(string.Format("{0}{1}{2}{3}{4}", ssn, gusn, nick, level, unitstat));
        return string.Format("{0}?ssn={1}&midx={2}&widx={3}&c1code={4}&c2code={5}&gusn={6}&nick={7}&level={8}&unitstat={9}&lang={10}&ftt_fp={11}",
                                   url, ssn, midx, widx, c1code, c2code, gusn, WWW.EscapeURL(nick), level, unitstat, lang, md5);
    }

    static string CalculateMd5(string s)
    {
        var md5 = MD5.Create();
        var inputBytes = Encoding.UTF8.GetBytes(s);
        var hash = md5.ComputeHash(inputBytes);

        var sb = new StringBuilder();
        for (var i = 0; i < hash.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash yields a
            // 32-character string.
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }

	bool OnWebViewDone(UniWebView webview)
	{
        Hide();
		// Returning true lets the web view go on with closing.
		return true;
	}
}
