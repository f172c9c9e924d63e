/*
 * Notices wait in one list in the order they arrive until ShowNotice empties it. Mission notices
 * are keyed by mission id, so only the latest one per mission waits, while reward, post and friend
 * notices pile up. Reset drops the waiting notices without showing them.
 */
using System.Collections.Generic;
using Common.Logging;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public enum UiNoticeType
{
    Mission,
    Reward,
    Post,
    Friend,
}

/// <summary>
/// SubType holds the mission id for missions, the goods type for rewards and 0 for posts and
/// friends.
/// </summary>
public class UiNoticeEntity
{
    public UiNoticeType Type;
    public int SubType;
    public string Text;
}

// Collects the scene's small notices (missions done, rewards, posts, friends) and hands them to the scene's
// UiNoticeDisplay when shown; a scene without one gets them in the log.
public class UiNoticeManager
{
    private static readonly ILog _logger = LogManager.GetLogger(typeof(UiNoticeManager));

    private readonly List<UiNoticeEntity> _notices = new List<UiNoticeEntity>();

    public void Reset()
    {
        _notices.Clear();
    }

    public void AddNoticeMission(int missionId, int progress)
    {
        Mission mission;
        // An unknown mission id, or a table not yet loaded, adds nothing.
        if (Mission.Table == null || !Mission.Table.TryGetValue(missionId, out mission))
        {
            return;
        }
        // The latest progress of a mission replaces its waiting notice.
        _notices.RemoveAll(n => n.Type == UiNoticeType.Mission && n.SubType == missionId);
        // With a goal of 10, progress 10 or more gives the achieved text and progress 3 gives
        // "Desc (3/10)".
        var text = progress >= mission.Goal
            ? Nls.Format("{0} 달성!", mission.Desc)
            : string.Format("{0} ({1}/{2})", mission.Desc, progress, mission.Goal);
        Add(UiNoticeType.Mission, missionId, text);
    }

    public void AddNoticeRewards(List<Goods> rewards, bool showNow)
    {
        foreach (var goods in rewards)
        {
            Add(UiNoticeType.Reward, (int)goods.Type, goods.ToLocaleString());
        }
        // showNow shows every waiting notice, not only these rewards.
        if (showNow)
        {
            ShowNotice();
        }
    }

    public void AddNoticePost(string text)
    {
        Add(UiNoticeType.Post, 0, text);
    }

    public void AddNoticeFriend(string text)
    {
        Add(UiNoticeType.Friend, 0, text);
    }

    private void Add(UiNoticeType type, int subType, string text)
    {
        _notices.Add(new UiNoticeEntity { Type = type, SubType = subType, Text = text });
    }

    public void ShowNotice()
    {
        if (_notices.Count == 0)
        {
            return;
        }
        // The copy is taken and the list cleared before the display runs, so notices added
        // meanwhile wait for the next call.
        var notices = new List<UiNoticeEntity>(_notices);
        _notices.Clear();

        var display = Object.FindObjectOfType<UiNoticeDisplay>();
        // An inactive display counts as none: the notices are logged and are not kept.
        if (display != null && display.gameObject.activeInHierarchy)
        {
            display.ShowNotice(notices);
            return;
        }
        foreach (var notice in notices)
        {
            _logger.InfoFormat("Notice [{0}] {1}", notice.Type, notice.Text);
        }
    }
}
