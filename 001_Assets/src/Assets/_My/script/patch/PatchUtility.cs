/*
 * Asks a patch server over HTTP for the current patch status and fills a caller-supplied PatchInfo
 * with the reply. ProcessCheckPatchInfo is a coroutine. It builds the request URL, shows a busy
 * icon while it polls the download each frame, then parses the JSON body. In dev app builds it
 * returns at once and leaves PatchInfo untouched.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PatchInfo
{
	public PatchStatusCode Code;
	public string Message;
	public string Url;
	public string GlobalMessage;
}

public static class PatchUtility
{
	public static IEnumerator ProcessCheckPatchInfo( PatchInfo patchInfo )
	{
		if (CommonConst.IsDevApp)
			yield break;

		string url = GetCheckPatchInfoUrl();

		G.UiManager.ShowCallingIcon();
		using (WWW www = new WWW(url)) {
			while(!www.isDone)
				yield return null;
			G.UiManager.HideCallingIcon();

			// On a network error or an empty body, Message and Url are cleared, but Code keeps its
			// previous value.
			if (www.error != null || string.IsNullOrEmpty(www.text)) {
				patchInfo.Message = null;
				patchInfo.Url = null;
				G.Logger.Warn("[PATCH] cannot check version");
				yield break;
			}

			JObject jsonText = JObject.Parse(www.text);

			// Code arrives as text and is parsed as an int before it is cast to the enum, so both
			// "Code" and "Msg" must be present.
			patchInfo.Code = (PatchStatusCode)(int.Parse(jsonText["Code"].ToString()));
			patchInfo.Message = jsonText["Msg"].ToString();

			JToken urlToken;
			// Url and globalMsg are optional, and when either is absent its field keeps its
			// earlier value.
			if (jsonText.TryGetValue("Url", out urlToken))
				patchInfo.Url = urlToken.ToString();

			JToken globalMsgToken;
			if (jsonText.TryGetValue("globalMsg", out globalMsgToken))
				patchInfo.GlobalMessage = globalMsgToken.ToString();

			G.Logger.InfoFormat( "[PATCH] Updatechecker (url:{0} / code:{1} / servers:{2})"
								, url
								, patchInfo.Code
								, patchInfo.Url);
		}
	}

	private static string GetCheckPatchInfoUrl()
	{
		string PatchHeader = (BuildSetting.IsPublicTarget) ? "http://patch-live.example:10030" : "http://patch-test.example:10030";
		// The file-set number is keyed by version string, so it defaults to 0 when nothing is
		// stored for this version.
		int local_stored_filenumber = PlayerPrefs.GetInt("FGID:" + CommonConst.VersionString, 0);
		return string.Format("{0}/API/GetServiceInfo.aspx?ssn=1002&market={1}&zone=1&bundleid={2}&version={3}&filesetno={4}"
						, PatchHeader
						, (byte)CommonConst.MarketType
						, BuildSetting.BundleId
						, CommonConst.VersionString
						, local_stored_filenumber );
	}
}
