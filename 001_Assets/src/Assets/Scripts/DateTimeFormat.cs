/*
 * Turns the gap between two times into short localized relative text, in whole minutes, hours or
 * days, for past or future times.
 */
using System;
using Core.Utility;

public static class DateTimeFormat
{
  public static string GetAgoString(DateTime time, DateTime now)
  {
	  // Years outside 2001–2078 return an empty string; default(DateTime), whose year is 1, is one
	  // example.
	  if( time.Year <= 2000 || time.Year >= 2079)
		  return string.Empty;
		
    TimeSpan span = now - time;
    // The cast truncates: 150 minutes gives 2 hours, and 3000 minutes gives 2 days.
    int totalMinutes = (int) span.TotalMinutes;

    // Zero and negative gaps, where time is after now, share the immediate text.
    if (totalMinutes <= 0)
      return Nls.Str("방금 전");

    if (totalMinutes < 60)
      return Nls.Format("{0}분 전", totalMinutes);

    if (totalMinutes < 1440)
      return Nls.Format("{0}시간 전", totalMinutes / 60);

    return Nls.Format("{0}일 전", totalMinutes / 1440);
  }
	
  public static string GetAfterString(DateTime time, DateTime now)
  {
    if( time.Year <= 2000 || time.Year >= 2079)
      return string.Empty;

    TimeSpan span = time - now;
    int totalMinutes = (int) span.TotalMinutes;
    if (totalMinutes <= 0)
      return Nls.Str("잠시 후");
    if (totalMinutes < 60)
      return Nls.Format("{0}분 후", totalMinutes);
    if (totalMinutes < 1440)
      return Nls.Format("{0}시간 후", totalMinutes / 60);
    return Nls.Format("{0}일 후", totalMinutes / 1440);
  }
}
