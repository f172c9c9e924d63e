/*
 * Holds the game-service address list for one named server, picks one address at random per
 * request, and derives the auth and report URLs from it by port offsets. The list comes from
 * PlayerPrefs when the build target is Beta or Public and a list was saved. Otherwise it comes
 * from a built-in table keyed by name. A hash of the list is recomputed whenever the list is set,
 * and replacements are saved back under the same persistence rule. A companion static class turns
 * a parsed host and port into an IPEndPoint through a DNS lookup.
 */
using Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Contains server related data for one server.
public class ServerEndPointData
{
	/// <summary>
	/// A null or empty name falls back to Localhost before the list is built, so construction
	/// throws only for a non-empty name missing from the table, and only when no saved list was
	/// loaded.
	/// </summary>
	public ServerEndPointData(string name)
	{
		Name = name;
		if (string.IsNullOrEmpty(Name))
			Name = "Localhost";

		InitGameServiceAddrs();
	}

	public string Name { get; private set; }

	#region GameServiceAddrs
	public string[] GameServiceAddrs { get; private set; }
	public int GameServiceAddrsHash { get; private set; }

	/// <summary>
	/// Only these build targets read or write the saved list; every other target rebuilds it from
	/// the table on each construction and never saves replacements.
	/// </summary>
	private static bool IsServiceListPersistent()
	{
		return (BuildSetting.Target == "Beta" || BuildSetting.Target == "Public");
	}

	private void InitGameServiceAddrs()
	{
		// PlayerPref에 서버 목록이 등록되어 있으면 로딩
		string addrsLoaded = (
			IsServiceListPersistent() ?
			PlayerPrefs.GetString("GameServiceAddrs_" + Name, string.Empty) :
			string.Empty);

		// A saved value is the semicolon-joined form written by ReplaceGameServiceAddrs, so
		// splitting restores the array; it is used as is, without checking the name against the
		// table.
		if (!string.IsNullOrEmpty(addrsLoaded))
		{
			G.Logger.InfoFormat("InitGameServiceAddrs load {0} '{1}'", Name, addrsLoaded);
			GameServiceAddrs = addrsLoaded.Split(';');
		}
		else
		{
			G.Logger.InfoFormat("InitGameServiceAddrs init {0}", Name);
			List<string> addrs = new List<string>();

			switch (Name)
			{
			case "Localhost": addrs.Add("localhost:5012"); break;

			case "Hot": addrs.Add("devserver.example:5412"); break;
			case "Daily": addrs.Add("devserver.example:5112"); break;
			case "Alpha": addrs.Add("devserver.example:5512"); break;

			// Beta server addrs
			case "Beta": addrs.Add("qa-gs01.game.example:5012"); break;

			// Public server addrs
			case "Public":
				addrs.Add("gs01.game.example:5012");
				addrs.Add("gs02.game.example:5012");
				break;

			case "U5": addrs.Add("devserver.example:5412"); break;

			case "Local.8": addrs.Add("192.168.100.8:5012"); break;
			case "Local.26": addrs.Add("192.168.100.26:5012"); break;
			case "Local.45": addrs.Add("192.168.100.45:5012"); break;
			case "Local.46": addrs.Add("192.168.100.46:5012"); break;

			case "Local.devA": addrs.Add("192.168.100.12:5012"); break;
			case "Local.devB": addrs.Add("192.168.100.28:5012"); break;
			case "Local.devC": addrs.Add("192.168.100.37:5012"); break;
			case "Local.devD": addrs.Add("192.168.100.11:5012"); break;

			// An unknown name ends construction with ArgumentException, so no instance is
			// produced.
			default: throw new System.ArgumentException("Illegal argument name=" + Name);
			}

			GameServiceAddrs = addrs.ToArray();
		}

		// The hash is set after both branches, so it matches whichever list was just chosen.
		GameServiceAddrsHash = CalcGameServiceAddrsHash(GameServiceAddrs);
	}

	/// <summary>
	/// Replaces only when at least one incoming address is absent from the current list, and
	/// reports whether it did. A subset of the current list, such as one of two current addresses,
	/// or an empty array returns false and leaves the list, hash and saved value unchanged.
	/// </summary>
	public bool CheckAndReplaceGameServiceAddrs(string[] addrs)
	{
		if (addrs.Any(a => !GameServiceAddrs.Contains(a)))
		{
			this.ReplaceGameServiceAddrs(addrs);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Keeps the caller's array as given, recomputes the hash, and for persistent targets saves it
	/// joined with semicolons, so two addresses A and B are stored as 'A;B'.
	/// </summary>
	public void ReplaceGameServiceAddrs(string[] addrs)
	{
		GameServiceAddrs = addrs;
		GameServiceAddrsHash = CalcGameServiceAddrsHash(GameServiceAddrs);

		if (IsServiceListPersistent())
		{
			string addrsSaved = string.Join(";", addrs);
			G.Logger.InfoFormat("InitGameServiceAddrs save {0} '{1}'", Name, addrsSaved);
			PlayerPrefs.SetString("GameServiceAddrs_" + Name, addrsSaved);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Each URL picks a fresh random address, so two calls may reach different hosts. The port is
	/// offset from the game-service port: an address on port 5012 gives 5011 here, 5013 for guest
	/// auth and 5014 for reports.
	/// </summary>
	public string GetSimpleAuthServerUrl()
	{
		var ap = EndPointHelper.ParseEndPoint(this.GetGameServiceAddr());
		return string.Format("http://{0}:{1}", ap.Address, ap.Port - 1);
	}
	public string GetGuestAuthServerUrl()
	{
		var ap = EndPointHelper.ParseEndPoint(this.GetGameServiceAddr());
		return string.Format("http://{0}:{1}", ap.Address, ap.Port + 1);
	}
	public string GetReportServerUrl()
	{
		var ap = EndPointHelper.ParseEndPoint(this.GetGameServiceAddr());
		return string.Format("http://{0}:{1}", ap.Address, ap.Port + 2);
	}

	// 목록 중에 하나 리턴
	public string GetGameServiceAddr()
	{
		// Random.Range with int bounds excludes the upper bound, so every index can be chosen; the
		// list must be non-empty or the indexing throws.
		return GameServiceAddrs[UnityEngine.Random.Range(0, GameServiceAddrs.Length)];
	}

	/// <summary>
	/// Concatenates the addresses in order with no separator and hashes the result through
	/// Djb2Hash, so the same addresses in another order can give another hash. An empty list gives
	/// 0.
	/// </summary>
	private static int CalcGameServiceAddrsHash(string[] addrs)
	{
		return addrs.Any() ? Djb2Hash.GetPositiveHash(addrs.Aggregate((current, next) => current + next)) : 0;
	}

	#endregion
}

public static class ServerEndPointDataHelper
{
	/// <summary>
	/// Extension on a parsed address and port: it chooses IPv6 or IPv4 from IsIpv6 and resolves
	/// through EndPointHelper.GetAddress. Any exception, including a failed DNS lookup, is logged
	/// and turned into null, so callers must check the result.
	/// </summary>
	public static System.Net.IPEndPoint GetIPEndPoint(this EndPointHelper.AddressPort ap)
	{
		try
		{
			return new System.Net.IPEndPoint(EndPointHelper.GetAddress(ap.Address, IsIpv6(ap.Address) ? System.Net.Sockets.AddressFamily.InterNetworkV6 : System.Net.Sockets.AddressFamily.InterNetwork), ap.Port);
		}
		catch (Exception ex)
		{
			G.Logger.InfoFormat("ServerEndPointData.ResolveIPEndPoint(Address={0}) got exception.", ex, ap.Address);
			return null;
		}
	}

	/// <summary>
	/// Decides by whichever IPv4 or IPv6 entry comes first in a blocking DNS lookup. Other address
	/// families are skipped, and a list with neither gives false. An empty host name is looked up
	/// as google.com instead.
	/// </summary>
	public static bool IsIpv6(string hostName)
	{
		var hostEntry = System.Net.Dns.GetHostEntry(string.IsNullOrEmpty(hostName) ? "google.com" : hostName);

		foreach (var address in hostEntry.AddressList)
		{
			if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) return true;
			if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) return false;
		}

		return false;
	}
}
