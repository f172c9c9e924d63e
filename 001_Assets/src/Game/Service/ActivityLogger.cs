/*
 * Records play analytics: screens, events, social actions, timings, item purchases and exceptions.
 * Each kind is formatted into one text line and written to the debug log, tagged with the user id.
 * Nothing is written until Init has run. Timings can be logged directly, or measured on the
 * real-time clock between StartLogTiming and StopLogTiming.
 */
using System.Collections.Generic;
using Common.Logging;
using UnityEngine;

// The play analytics (screens, events, social actions, timings, purchases, exceptions). No analytics service is
// joined here (Init's host would run its uploads): every record goes to the log, once Init has run.
public class ActivityLogger
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(ActivityLogger));

    /// <summary>
    /// Pending timings, keyed "category/name", each holding the real-time second at which it
    /// started.
    /// </summary>
    private readonly Dictionary<string, float> _timingStarts = new Dictionary<string, float>();
    private string _userId;

    public bool Initialized { get; private set; }

    public bool IsLogTimingStarted
    {
        get { return _timingStarts.Count > 0; }
    }

    public void Init(MonoBehaviour host)
    {
        // The host is not used. Init only opens the gate in Record.
        Initialized = true;
    }

    public void SetUserId(string userId)
    {
        _userId = userId;
        // Before Init this record is dropped, but the id is still kept and tags every later
        // record.
        Record("User", userId);
    }

    public void LogScreen(string screenName)
    {
        Record("Screen", screenName);
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        Record("Event", string.Format("{0}/{1} label={2} value={3}", category, action, label, value));
    }

    public void LogSocial(string network, string action, string target)
    {
        Record("Social", string.Format("{0}/{1} target={2}", network, action, target));
    }

    public void LogTiming(string category, string name, long intervalMs)
    {
        Record("Timing", string.Format("{0}/{1} {2}ms", category, name, intervalMs));
    }

    public void StartLogTiming(string category, string name)
    {
        // Starting a timing that is already pending replaces its start time. The earlier start is
        // lost.
        _timingStarts[category + "/" + name] = Time.realtimeSinceStartup;
    }

    public void StopLogTiming(string category, string name)
    {
        float start;
        var key = category + "/" + name;
        // A stop without a matching start logs nothing.
        if (_timingStarts.TryGetValue(key, out start))
        {
            // The entry is removed so that IsLogTimingStarted becomes false once every pending
            // timing has stopped.
            _timingStarts.Remove(key);
            // Uses the real-time clock, so time scale and pauses do not affect it. For example, a
            // start at 12.0 s and a stop at 12.35 s log about 350 ms, because the cast truncates
            // toward zero.
            LogTiming(category, name, (long)((Time.realtimeSinceStartup - start) * 1000));
        }
    }

    public void LogItem(string transactionId, string name, double price, long quantity, string sku, string category, string currencyCode)
    {
        Record("Item", string.Format("{0} {1} price={2} quantity={3} sku={4} category={5} currency={6}",
            transactionId, name, price, quantity, sku, category, currencyCode));
    }

    public void LogException(string description, bool warnOrError)
    {
        // True is logged as "Error" and false as "Warning".
        Record(warnOrError ? "Error" : "Warning", description);
    }

    private void Record(string kind, string text)
    {
        // Records sent before Init are discarded, not queued.
        if (Initialized)
        {
            _logger.DebugFormat("[{0}] {1} (user {2})", kind, text, _userId);
        }
    }
}
