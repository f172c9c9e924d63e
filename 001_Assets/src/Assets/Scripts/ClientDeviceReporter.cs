/*
 * Sends a description of the device to the server only when it has changed since the last report.
 * The caller passes the hash the server already holds. The freshly built request is serialized to
 * JSON and hashed, and a send happens only on a mismatch.
 */
using UnityEngine;
using System.Collections;
using Newtonsoft.Json;
using GameCommon.Message;
using Core.Utility;

public static class ClientDeviceReporter
{		
	public static IEnumerator ReportIfChanged(int serverDeviceDataHash )
	{
		var pq = new PqReportDevice()
		{
			Os = CommonConst.OsType,
			PushToken = GetPushToken(),
			DeviceId = "Android",
			PhoneNumber = GetPhoneNumber(),
			Model = SystemInfo.deviceModel,
			SysOs = SystemInfo.operatingSystem,
			SysProcessor = SystemInfo.processorType,
			SysGraphic = SystemInfo.graphicsDeviceName,
			Language = SystemUtility.GetLanguage(),
			Country = SystemUtility.GetCountry(),
			UtcOffsetMinute = SystemUtility.GetUtcOffsetMinute(),
			AdvertisingId = GetAdvertisingId(),
		};

		var data = JsonConvert.SerializeObject(pq);
		var dataHash = Djb2Hash.GetPositiveHash(data);
		// A matching hash means the server's copy is current, so nothing is sent and the coroutine
		// ends at once.
		if( dataHash != serverDeviceDataHash)
		{
			// DataHash is set only after hashing, so the hashed JSON carries DataHash at its
			// initial value rather than the hash itself.
			pq.DataHash = dataHash;
			var call = new Communicator.Call(pq);
			// The caller's coroutine waits here until the send finishes; failures raise no dialog
			// and don't block input.
			yield return G.ApplicationComponent.StartChannelSend(call, SendOption.NoErrorDialog | SendOption.NoInputBlocking);
		}
	}

	public static string GetPhoneNumber()
	{
		return AndroidNative.GetPhoneNumber();
	}

	public static string GetPushToken()
	{
		return G.NotificationManager.RegisteredToken ?? string.Empty;
	}

	public static string GetAdvertisingId()
	{
		return AndroidNative.GetAdvertisingId();
	}
}
