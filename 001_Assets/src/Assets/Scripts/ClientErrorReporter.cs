/*
 * Collects client errors and posts them to the report server, keeping up to four failed ones in
 * PlayerPrefs for a later retry. Report and ReportCrash build an ErrorItem and start
 * SendErrorOrSave as a coroutine. A failed POST passes the item to SaveError, which stores it as
 * JSON in the first free numbered slot. ReportSaved empties those slots and resends their items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;

public static class ClientErrorReporter
{
	const int MaxSavedErrorCount = 4;

	/// <summary>
	/// Set through SetContext and attached to every later Report until it is replaced; null is sent
	/// as an empty string.
	/// </summary>
	static string _context;

	public static void SetContext(string context)
	{
		_context = context;
	}

	public static void Report(string logString, string stackTrace)
	{
		ErrorItem item = new ErrorItem()
		{
			BuildNumber = Version.BuildNumber,
			Log = logString ?? string.Empty,
			Stack = stackTrace ?? string.Empty,
			Context = _context ?? string.Empty,
			LogHistory = string.Empty,
		};

		// 로그를 기록한다.
		if (LogMemoryStorage.Instance.Installed)
		{
			int reqCount = 0;
			IList<LogMemoryStorage.LogEntity> logs = LogMemoryStorage.Instance.GetLogs(ref reqCount);
			// Starts one before the last entry, so the newest stored log is left out. Walking
			// backward and prepending keeps the entries in list order in the string. An empty or
			// one-entry list skips the loop.
			for (int index = logs.Count - 2; index >= 0; --index)
			{
				LogMemoryStorage.LogEntity log = logs[index];
				string newHistory = string.Format("{0:hh:mm:ss} {1}\n", log.Time, log.Condition);

				// 서버에서는 길이를 무조건 4000으로 자른다.
				const int MaxLogLength = 4000;
				// This breaks rather than skips, so once one line does not fit, all earlier
				// entries are dropped even if they are shorter.
				if (newHistory.Length + item.LogHistory.Length > MaxLogLength)
					break;
				
				item.LogHistory = newHistory + item.LogHistory;
			}
		}

		G.ApplicationComponent.StartCoroutine(SendErrorOrSave(item));
	}

	public static void ReportSaved()
	{
		for (int i = 1; i <= MaxSavedErrorCount; ++i)
		{
			string key = "Error_" + i;
			if (PlayerPrefs.HasKey(key))
			{
				string json = PlayerPrefs.GetString(key);
				// The key is deleted before the resend starts, so if the send fails again,
				// SaveError can reuse the freed slot instead of duplicating the entry.
				PlayerPrefs.DeleteKey(key);
				try
				{
					ErrorItem item = JsonHelper.DeserializeObject<ErrorItem>(json);
					if (item != null)
					{
            // Each saved item gets its own coroutine, so several resends can be in flight at once.
            G.ApplicationComponent.StartCoroutine(SendErrorOrSave(item));
          }
				}
				catch (Exception e)
				{
					// A slot that fails to parse is logged and lost, because its key is already
					// deleted.
					G.Logger.Error("ClientErrorReporter.ReportSaved got exception.", e);
				}
			}
		}
	}

	public static void ReportCrash()
	{
		CrashReport[] reports = CrashReport.reports;
		if (reports == null)
			return;

		foreach (CrashReport report in reports)
		{
			ErrorItem item = new ErrorItem()
			{
				BuildNumber = Version.BuildNumber,
				Log = "Unity CrashReport",
				Stack = string.Empty,
				Context = string.Empty,
				LogHistory = report.text,
			};

			G.ApplicationComponent.StartCoroutine(ClientErrorReporter.SendErrorOrSave(item));

			// The crash report is removed as soon as its send has started; if the send fails, the
			// item survives only through SaveError.
			report.Remove();
		}
	}

	public static IEnumerator SendErrorOrSave(ErrorItem item)
	{
		var form = new WWWForm();
		form.AddField("Uid", G.Uid);
		form.AddField("BuildNumber", item.BuildNumber);		
		form.AddField("Log", item.Log);
		form.AddField("Stack", item.Stack);
		form.AddField("Context", item.Context);
		form.AddField("LogHistory", item.LogHistory);
		form.AddField("Model", SystemInfo.deviceModel);
		form.AddField("SysOs", SystemInfo.operatingSystem);
		form.AddField("SysProcessor", SystemInfo.processorType);
		form.AddField("SysGraphic", SystemInfo.graphicsDeviceName);
		string uri = G.ServerEndPoint.GetReportServerUrl() + "/clienterror";
		var www = new WWW(uri, form);
		yield return www;
		// Only a transport error leads to saving; the response body is never inspected.
		if (www.error != null)
		{
			SaveError(item);
		}
	}

	public static void SaveError(ErrorItem item)
	{
		string json = JsonHelper.SerializeObject(item, Newtonsoft.Json.Formatting.None);
		// Uses the first free key from Error_1 to Error_4; when all four are taken, the item is
		// silently discarded.
		for (int i = 1; i <= MaxSavedErrorCount; ++i)
		{
			string key = "Error_" + i;
			if (!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetString(key, json);
				PlayerPrefs.Save();
				break;
			}
		}
	}
}
public class ErrorItem
{
	public int BuildNumber;
	public string Log;
	public string Stack;
	public string Context;
	public string LogHistory;
}
