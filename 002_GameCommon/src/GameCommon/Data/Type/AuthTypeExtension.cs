/*
 * Maps each AuthType to a fixed two-letter platform code string; any value without its own case
 * returns an empty string.
 */
using System;
using GameCommon.Data;

namespace GameCommon.Data
{
	public static class AuthTypeExtension
	{
		public static string ToPlatformCode(this AuthType v)
		{
			switch(v)
			{
				case AuthType.Simple: return "SP";
				case AuthType.Guest : return "ZZ";
				case AuthType.Google : return "GP";
				case AuthType.Facebook : return "FB";
				case AuthType.GameCenter : return "GC";
				default : return "";
			}
		}
	}
}
