/*
 * Parses a semicolon-separated service string into static feature flags. Every flag is reset to
 * false first. Then each trimmed token that starts with '#' is matched case-insensitively on the
 * rest, so '#L; x ;#n' turns on logstash forwarding and nudge suppression. Unknown tokens are
 * ignored.
 */
using Core.Utility;
using System;
using System.Linq;
using UnityEngine;

public static class ServiceSetting
{
	public static bool ActivateLogstashForward { get; private set; }
	public static bool SuppressGameCenterOnStart { get; private set; }
	public static bool SuppressGooglePlayOnStart { get; private set; }
	public static bool SuppressNudge { get; private set; }

	public static void Initialize(string serviceString)
	{
		ActivateLogstashForward = false;
		SuppressGameCenterOnStart = false;
		SuppressGooglePlayOnStart = false;
		SuppressNudge = false;

		foreach (string s in serviceString.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0 && s[0] == '#'))
		{
			switch (s.Substring(1).ToLower())
			{
			case "l": ActivateLogstashForward = true; break;
			case "p": SuppressGooglePlayOnStart = true; break;
			case "c": SuppressGameCenterOnStart = true; break;
			case "n": SuppressNudge = true; break;
			}
		}
	}
}
