/*
 * Collects the player's targeting values and accepts promotion moments and purchase reports. Every
 * shown moment or purchase only produces a debug log line. NudgeParameter holds the values: it is
 * refreshed from the user context and counts plays and failures. NudgePlugin only tracks whether a
 * promotion purchase is pending. ShowMessage logs only while Active is true, but the two purchase
 * logs ignore Active.
 */
using System.Collections.Generic;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

// In-game promotion messages ("nudges") shown at moments of play, chosen by the player's parameters. The promotion
// service itself (Plugin) is not joined here: it has no campaign to show, so a moment only goes to the log.
public class NudgeManager : MonoBehaviour
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(NudgeManager));

    public enum MomentType
    {
        Shop,
        StageAfterGame,
        StageAfterDefeat,
        AfterLevelUp,
        AfterRankUp,
    }

    // What the promotion targeting knows of the player.
    public class NudgeParameter
    {
        /// <summary>
        /// Keys are fixed strings. Counters appear only once they are first incremented or set.
        /// </summary>
        public readonly Dictionary<string, long> Values = new Dictionary<string, long>();

        public void NotifyUserContext(TrackableUserContext uc)
        {
            // Without a user, the stored values stay as they were instead of being cleared.
            if (uc == null || uc.User == null)
            {
                return;
            }
            Values["Level"] = uc.User.Level;
            Values["Rank"] = uc.User.Rank;
            Values["VipLevel"] = uc.User.VipLevel;
            Values["MainStage"] = uc.User.MainStage;
            Values["Gold"] = uc.User.Gold;
            // Cash and event rubies are summed, so 100 cash and 20 event rubies store 140.
            Values["Ruby"] = uc.User.RubyCash + uc.User.RubyEvent;
        }

        public void NotifyUserContextChange(TrackableUserContext uc, TrackableUserContextTracker tracker)
        {
            // The tracker is ignored. Every change reloads all six values from the context.
            NotifyUserContext(uc);
        }

        public void IncPlayGameCount()
        {
            Add("PlayGameCount", 1);
        }

        public void IncNextMaxStageFailCount()
        {
            Add("NextMaxStageFailCount", 1);
        }

        public void ResetNextMaxStageFailCount()
        {
            // Unlike the increments, this creates the key at zero even if it was never counted.
            Values["NextMaxStageFailCount"] = 0;
        }

        public void SetLastWinStage(int stageId)
        {
            Values["LastWinStage"] = stageId;
        }

        private void Add(string key, long amount)
        {
            long value;
            // A missing key leaves value at 0, so the first increment stores 1.
            Values.TryGetValue(key, out value);
            Values[key] = value + amount;
        }
    }

    // The promotion service's side: purchases a promotion started.
    public class NudgePlugin
    {
        public bool PromotionPurchasePending { get; set; }

        public void CancelPromotionPurchase()
        {
            PromotionPurchasePending = false;
        }
    }

    private readonly NudgeParameter _parameter = new NudgeParameter();
    private readonly NudgePlugin _plugin = new NudgePlugin();
    /// <summary>
    /// True by default, so moments are logged until Active is set false.
    /// </summary>
    private bool _active = true;
    private int _userId;

    public NudgeParameter Parameter
    {
        get { return _parameter; }
    }

    public NudgePlugin Plugin
    {
        get { return _plugin; }
    }

    public bool Active
    {
        get { return _active; }
        set { _active = value; }
    }

    public void SetUserId(int uid)
    {
        _userId = uid;
    }

    public void ShowMessage(MomentType moment)
    {
        if (_active)
        {
            // Logs the moment with the last id given to SetUserId. That id is 0 if SetUserId was
            // never called.
            _logger.DebugFormat("Moment {0} (user {1}): no promotion", moment, _userId);
        }
    }

    public void LogPurchaseSoftCurrencyItem(ShopProduct product, int parameter, int count)
    {
        // product is dereferenced for its Id, so it must not be null.
        _logger.DebugFormat("Soft currency purchase {0} parameter={1} count={2}", product.Id, parameter, count);
    }

    public void LogPurchaseHardCurrencyItem(ShopProduct product, string currencyCode, double price)
    {
        // Logs the price and currency code as given, with no formatting or conversion.
        _logger.DebugFormat("Purchase {0} {1} {2}", product.Id, price, currencyCode);
    }
}
