/*
 * Lists guilds in a virtualized scroll view, either recommended ones or search results by name,
 * and handles join and visit actions on each slot. Fetched guilds are kept in _guildDigestDatas
 * keyed by guild id, and that key is also the slot id the scroll view passes to OnShowItem and the
 * buttons carry. Every request coroutine updates the dictionary or G.Guild and then calls
 * ShowItems, which rebuilds all slots from the dictionary. A join either makes the player a
 * member, replacing the guild data in G.Guild, or records a pending request, depending on the
 * server's reply.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using System.Linq;


public class MainScene_Guild_SearchFrame : MonoBehaviour
{
    public GuildSearchFrameAccessor Accessor;

    /// <summary>
    /// Guild digests shown in the list, keyed by guild id; each search or recommendation reply
    /// clears and refills it.
    /// </summary>
    readonly Dictionary<int, GuildDigestData> _guildDigestDatas = new Dictionary<int, GuildDigestData>();

    UIScrollVirtualView _slots;
    /// <summary>
    /// Static, so it is shared by every instance and kept for the life of the process: the
    /// recommendation request runs only on the first load anywhere, and later loads only redraw the
    /// current dictionary.
    /// </summary>
    static bool _isFirstLoaded = false;

    void Awake()
    {
        _slots = Accessor.Slots.GetComponent<UIScrollVirtualView>();
        _slots.OnShowItem = OnShowItem;
        _slots.OnHideItem = OnHideItem;
    }

    public void OnPageShow()
    {
        StartCoroutine(ProcessLoad());
    }

    public void Refresh()
    {
        StartCoroutine(ProcessLoad());
    }

    IEnumerator ProcessLoad()
    {
        // Draws whatever is already held first; the recommendation fetch redraws again when it
        // finishes.
        ShowItems();

        if (_isFirstLoaded == false)
        {
            yield return StartCoroutine(ProcessGetRecommendedGuilds());
            _isFirstLoaded = true;
        }
    }

    GameObject OnShowItem(int id)
    {
        var go = NGUITools.AddChild(_slots.gameObject, Accessor.SlotTemplate.gameObject);
        var accessor = go.GetComponent<GuildSearchSlotTemplateAccessor>();
        var guildData = _guildDigestDatas[id];

        var maxMemberCount = GameRule.Data.GetGuildMemberMaxCount((int)guildData.Level);

        // LeagueType is clamped to at least 1 and padded to two digits, so 0 and 1 both give
        // "GuildMark_01" and 12 gives "GuildMark_12".
        accessor.GuildMark_Icon.spriteName = string.Format("GuildMark_{0:D2}",Math.Max((int)guildData.LeagueType,1));
        accessor.Name.text = string.Format("Lv. {0} {1}", guildData.Level, guildData.Name);
        accessor.MemberCount.text = string.Format("{0}/{1}", guildData.MemberCount, maxMemberCount);
        accessor.InfoPanel_Notice.text = guildData.Notice;

        // A full guild shows only the cannot-join button and binds no join handler.
        if (guildData.MemberCount >= maxMemberCount)
        {
            accessor.JoinButton.gameObject.SetActive(false);
            accessor.AutoJoinButton.gameObject.SetActive(false);
            accessor.CannotJoinButton.gameObject.SetActive(true);
        }
        else
        {
            // Exactly one of the two join buttons is visible, chosen by AutoApproval; both go to
            // the same handler, and the server's reply decides the outcome.
            accessor.JoinButton.gameObject.SetActive(!guildData.AutoApproval);
            accessor.AutoJoinButton.gameObject.SetActive(guildData.AutoApproval);
            accessor.CannotJoinButton.gameObject.SetActive(false);

            Utility.BindOnClick(accessor.JoinButton, OnSlotJoinButtonClick, id);
            Utility.BindOnClick(accessor.AutoJoinButton, OnSlotJoinButtonClick, id);
        }

        Utility.BindOnClick(accessor.VisitButton, OnSlotVisitButtonClick, id);

        // 원본(slot template)에서 DragForwarder의 Target은 origin 상수값.
        // 항상 복제된 Original 오브젝트를 Target으로 설정해주어야 한다.
        var dragForwarders = go.GetComponentsInChildren<UIDragForwarder>(true);
        foreach (var dragForwarder in dragForwarders)
        {
            dragForwarder.Target = _slots;
        }

        accessor.gameObject.SetActive(true);
        return go;
    }

    private void OnHideItem(int id, GameObject go)
    {
        GameObject.DestroyObject(go);
    }

    void ShowItems()
    {
        // Clear slots
        _slots.Clear();

        if (_guildDigestDatas.Count > 0)
        {
            // Keys are copied into a list before adding; slot order follows the dictionary's
            // enumeration order.
            var slots = _guildDigestDatas.Keys.ToList();

            foreach (int key in slots)
            {
                // 92 is the height given to each slot.
                _slots.AddItem(key, 92f);
            }
        }
    }

    void OnSlotVisitButtonClick(GameObject go)
    {
        int id = Utility.GetBoundParameter<int>(go);

        G.UiManager.ShowModalRoot<GuildInfoDialog>(
        new GuildInfoDialog.Argument()
        {
            GuildData = _guildDigestDatas[id]
        },
        UiManager.ShowModalOption.BlackCurtain);
    }

    void OnSlotJoinButtonClick(GameObject go)
    {
        // Outgoing requests are capped on the client against the rule's limit before anything is
        // sent.
        if (G.Guild.UserJoinRequests.Count >= GameRule.Data.GuildJoinRequestMaxCount)
        {
            UiMessageBox.ShowMessageBox(Nls.Format("길드 가입 요청은 {0}개까지 가능합니다.", GameRule.Data.GuildJoinRequestMaxCount), Nls.Str("길드 가입"));
            return;
        }
        
        int id = Utility.GetBoundParameter<int>(go);
        StartCoroutine(ProcessJoinGuild(id));
    }

    void OnSlotJoinCancelButtonClick(GameObject go)
    {
        int id = Utility.GetBoundParameter<int>(go);
        StartCoroutine(ProcessCancelJoinRequest(id));
    }

    public void OnGuildSearchButtonClick()
    {
        // An empty search box is ignored and the current list stays.
        if (string.IsNullOrEmpty(Accessor.Search_Input.value))
        {
            return;
        }
        StartCoroutine(ProcessSearchGuild());
    }

    public void OnRecommendedGuildClick()
    {
        StartCoroutine(ProcessGetRecommendedGuilds());
    }

    IEnumerator ProcessJoinGuild(int guildId)
    {
        if (G.Comm != null)
        {
            //사실상 에러는 필요 없기에 에러 핸들러 함수는 구현하지 않는다.
            var call = new Communicator.Call(new PqJoinGuild()
            {
                GuildId = guildId
            });

            yield return StartCoroutine(G.ChannelSend(call));

            var pr = call.Reply.Message as PrJoinGuild;
            // Reply code 1 with a PrJoinGuild message means the player joined at once; code 1 with
            // any other message means a pending request was stored; other codes change nothing.
            if (pr != null && call.Reply.Code == 1)
            {
                if(pr.GuildDigestData != null)
                {
                    G.Guild.GuildId = pr.GuildDigestData.GuildId;
                    G.Guild.GuildDigestData = pr.GuildDigestData;
                    G.Guild.GuildMembers = pr.GuildMembers;
                    // The new member starts with no incoming requests and no outgoing requests of
                    // their own.
                    G.Guild.JoinRequests = new List<GuildJoinRequest>();
                    G.Guild.UserJoinRequests = new List<GuildUserJoinRequest>(); // 리퀘스트를 할 수 있는 길드가 나 하나이다.

                    var uids = pr.GuildMembers.Select(p => p.Uid);
                    // Member digests are loaded before GuildContextChanged is raised, so listeners
                    // can read them from the cache.
                    yield return G.ActiveSceneObject.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));

                    G.EventSystem.Trigger(new GuildContextChanged());

                    // The shown member count is raised by one locally, so the slot reflects the
                    // join without a new search; the guild id must already be a key here.
                    _guildDigestDatas[guildId].MemberCount++;
                    ShowItems();

                    UiMessageBox.ShowMessageBox(Nls.Str("길드에 가입되었습니다."), Nls.Str("길드 가입"));
                }
            }
            else if (call.Reply.Code == 1)
            {
                // The pending request is stored locally with the current service time, and the
                // guild's digest is then cached without resetting the cache.
                G.Guild.UserJoinRequests.Add(new GuildUserJoinRequest
                {
                    GuildId = guildId,
                    RequestTime = Clock.ServiceNow
                });

                G.EventSystem.Trigger(new GuildUserJoinRequestReceived());
                yield return StartCoroutine(G.GuildDigestCache.Ensure(guildId.Yield(), reset: false));

                ShowItems();
            }
        }
    }

    IEnumerator ProcessCancelJoinRequest(int guildId)
    {
        if (G.Comm != null)
        {
            //사실상 에러는 필요 없기에 에러 핸들러 함수는 구현하지 않는다.
            var call = new Communicator.Call(new PqCancelGuildJoinRequest()
            {
                GuildId = guildId
            });

            yield return StartCoroutine(G.ChannelSend(call));

            var reply = call.Reply;
            if (reply != null && reply.Code == 1)
            {
                G.Guild.UserJoinRequests.RemoveAll(p => p.GuildId == guildId);
            }
        }
        // Redraws even when there is no connection or the cancel did not succeed.
        ShowItems();
    }

    IEnumerator ProcessSearchGuild()
    {
        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqSearchGuild()
            {
                Name = Accessor.Search_Input.value
            });

            yield return StartCoroutine(G.ChannelSend(call));

            // The old results are cleared only after the reply arrives, so the previous list stays
            // visible while waiting.
            _guildDigestDatas.Clear();

            var pr = call.Reply.Message as PrSearchGuild;
            if (pr != null)
            {
                if(pr.GuildList != null)
                {
                    foreach (var guildDigestData in pr.GuildList)
                    {
                        // Entries with GuildId 0 are skipped; a GuildId repeated in the reply
                        // would make Dictionary.Add throw.
                        if (guildDigestData.GuildId == 0)
                        {
                            continue;
                        }
                        _guildDigestDatas.Add(guildDigestData.GuildId, guildDigestData);
                    }
                }
            }
        }
        else
        {
            _guildDigestDatas.Clear();

            // Without a connection, two fixed sample guilds with ids 1 and 2 are shown, one with
            // manual and one with automatic approval.
            _guildDigestDatas.Add(1, new GuildDigestData()
            {
                AutoApproval = false,
                GuildId = 1,
                Level = 1,
                MemberCount = 1,
                Name = "테스트0",
                Notice = "길드길드",
                Reputation = 0,
            });

            _guildDigestDatas.Add(2, new GuildDigestData()
            {
                AutoApproval = true,
                GuildId = 2,
                Level = 12,
                MemberCount = 5,
                Name = "테스트1",
                Notice = "길드길드길드",
                Reputation = 0,
            });
        }

        ShowItems();
    }

    IEnumerator ProcessGetRecommendedGuilds()
    {
        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqGetRecommendedGuild());

            yield return StartCoroutine(G.ChannelSend(call));

            _guildDigestDatas.Clear();

            var pr = call.Reply.Message as PrGetRecommendedGuild;
            // A reply of another type leaves the dictionary empty and returns without redrawing.
            if (pr == null)
            {
                yield break;
            }

            if (pr.GuildDigestDatas != null)
            {
                foreach (var guildDigestData in pr.GuildDigestDatas)
                {
                    _guildDigestDatas.Add(guildDigestData.GuildId, guildDigestData);
                }
            }
        }

        // With no connection the dictionary is left as it was and only redrawn.
        ShowItems();
    }
}
