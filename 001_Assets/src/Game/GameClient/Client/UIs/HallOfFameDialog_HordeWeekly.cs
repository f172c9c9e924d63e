/*
 * Shows the weekly horde hall of fame as a virtual scroll list of week headers, each followed by
 * its ranked players. When the page is shown, a coroutine asks the server for the list unless the
 * shared static timer is still running. It caches the reply and starts the timer for 300, loads
 * user digests for every ranker uid, and then fills the view. Item ids encode position: id / 100
 * picks the week and id % 100 is the rank, where 0 marks the header. The view calls back into the
 * show and hide handlers, which build rows from templates and destroy them.
 */
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using Core.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Message;

public class HallOfFameDialog_HordeWeekly : TabPage
{
    private const int SlotSize = 80;
    private const int CategorySize = 60;
    public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject CategoryTemplate;
    public GameObject CharacterSlotTemplate;
	
	/// <summary>
	/// Both fields are static, so every instance of this dialog shares the refresh timer and the
	/// cached list; the list is fetched again only once the timer is no longer active.
	/// </summary>
	static ActiveTimer _updateTimer;
	static List<HallOfFameList> _hordeWeeklyHallOfFame;

    private void Awake()
    {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;

		// PrepareListAndShow reads _updateTimer.Active without a null check, so Awake must have
		// run first.
		if (_updateTimer == null) {
			_updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
		}
    }

	public override void OnPageShow(object parameter)
	{
		StartCoroutine(PrepareListAndShow());
	}

	IEnumerator PrepareListAndShow()
	{
		if (G.Comm != null) {
			if (!_updateTimer.Active) {
				Communicator.Call call = new Communicator.Call(new PqHordeWeeklyHallOfFame());
				yield return StartCoroutine(G.ChannelSend(call));
				// Only a positive reply code starts the timer and replaces the cache; otherwise
				// the earlier list, if there is one, stays and is shown.
				if (call.Reply.Code > 0) {
					_updateTimer.Start(300);
					_hordeWeeklyHallOfFame = ((PrHordeWeeklyHallOfFame)call.Reply.Message).WeeklyList;
				}
			}

			if (_hordeWeeklyHallOfFame != null) {
				List<int> uids = _hordeWeeklyHallOfFame
                    .Where((r) => r.Rankers != null)
					.SelectMany((r) => r.Rankers.Values.Select((c) => c.Uid))
                    .ToList();
				// Loads names and photos for the rankers so OnShowRanker can read them from the
				// cache; a uid with no digest shows an empty name and no photo URL.
				yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others, false));
			}
		}

		// Runs even when G.Comm is null, so the view shows the cached list or stays empty.
		ShowItems();
	}
	
    void ShowItems()
    {
        Slots.Clear();

        if (_hordeWeeklyHallOfFame != null) {
            for (int i = 0; i < _hordeWeeklyHallOfFame.Count; i++) {
                // Example: week index 2 adds header id 200 and then ranker ids 201, 202 and so on;
                // ids stay distinct only while a week has fewer than 100 rankers.
                Slots.AddItem(i * 100, CategorySize);
                if (_hordeWeeklyHallOfFame[i].Rankers != null) {
                    for (int j = 1; j <= _hordeWeeklyHallOfFame[i].Rankers.Count; j++) {
                        Slots.AddItem(i * 100 + j, SlotSize);
                    }
                }
            }
        }
    }

    GameObject OnShowItem(int id)
    {
        // Any id whose remainder is nonzero is a ranker row, and multiples of 100 are headers.
        return id % 100 > 0 ? OnShowRanker(id) : OnShowCategory(id);
    }

    GameObject OnShowRanker(int id)
    {
		GameObject go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);

        // Rank j is stored at index j - 1, so id 203 reads Rankers[2] of week index 2.
        HallOfFameData data = _hordeWeeklyHallOfFame[id / 100].Rankers[id % 100 - 1];
        UserDigestData digest = G.UserDigestCache.Get(data.Uid);

        HordeWeeklyHallOfFameSlotTemplateAccessor accessor = go.GetComponent<HordeWeeklyHallOfFameSlotTemplateAccessor>();
        if (digest != null)
        {
            accessor.Profile_Texture.GetComponent<WebTexture>().Url = digest.PhotoUrl;
        }
        accessor.Ranking.text = Nls.Format("{0}위", id % 100);
        accessor.Name.text = digest != null ? digest.Name : string.Empty;
        Utility.BindOnClick(accessor.Profile, HallOfFameDialog.OnProfileClick, data.Uid);
        accessor.Score.text = string.Format("{0}", data.Score);

        // 캐릭터 정보 넣어주기.
        UserItem[] ccu = data.Info.Characters.Select(c =>
        {
            // Empty entries become null, so the array keeps one element for each character entry.
            if (c == null)
                return null;
            short lv = c.Level;
            byte tp = c.Transcendence;
            return new UserItem(Clock.ServiceNow, c.CharacterId, 0, lv, 0, c.PowerLevel, tp, 0, c.AwakeningData);
        }).ToArray();
        
        accessor.TeamATK.text = string.Format("{0}", GameRule.Data.GetTeamAttackPower(ccu));

        float groupScale = 0.5f;
        float groupSize = 65f;
        // Each character shown is placed at half scale, 65 units to the right of the one before;
        // skipped entries leave no gap.
        float ccuSlotX = 0;
        for (int i = 0; i < data.Info.Characters.Count; i++) {
            HallOfFameData.Character ccu_info = data.Info.Characters[i];

            if (ccu_info == null || ccu_info.CharacterId == 0) {
                continue;
            }

            GameObject ccu_slot = NGUITools.AddChild(accessor.CharacterPlace, CharacterSlotTemplate);
            ccu_slot.transform.localScale = new Vector3(groupScale, groupScale, groupScale);
            ccu_slot.transform.SetLocalPositionX(ccuSlotX);
            

            HallOfFameCharacterSlotTemplateAccessor ccu_slot_accessor = ccu_slot.GetComponent<HallOfFameCharacterSlotTemplateAccessor>();
            CharacterSlot slot = ccu_slot_accessor.CharacterSlot;
            int characterId = ccu_info.CharacterId;

            slot.AwakeningData = ccu_info.AwakeningData;
            slot.CharacterId = characterId;
            slot.Level = ccu_info.Level;
            slot.PowerLevel = ccu_info.PowerLevel;
            slot.Transcendence = ccu_info.Transcendence;

            slot.StarsRoot.gameObject.SetActive(false);
            slot.LevelText.gameObject.SetActive(false);

            // Entry 0 gets the leader background and entry 4 the friend background, whatever was
            // skipped before them.
            ccu_slot_accessor.LeaderBack.gameObject.SetActive(i == 0);
            ccu_slot_accessor.FriendBack.gameObject.SetActive(i == 4);
            // The tag is shown when none of the local user's items has this character id.
            ccu_slot_accessor.Tag.SetActive(G.Uc.Items.Values.All(c => c.CharacterId != characterId));

			slot.BindClickToHallOfFameDetailDialog(true);

            ccu_slot_accessor.gameObject.SetActive(true);

            ccuSlotX += groupSize;
        }

		// 탱크 썸네일 로드.
		StartCoroutine(ProcessLoadTankPortrait(accessor.Tank, data.Info.TankId));

        go.SetActive(true);

		// Sends drags from the row's children, inactive ones included, to the scroll view, so
		// dragging over a row scrolls the list.
		foreach (UIDragForwarder dragForwarder in accessor.GetComponentsInChildren<UIDragForwarder> (true)) {
			dragForwarder.Target = Slots;
		}

        return go;
    }

	IEnumerator ProcessLoadTankPortrait(UITexture tank, int id)
	{
		ResourceRequest<Texture2D> request = new ResourceRequest<Texture2D> ();
		request.Id = "TankPortrait_" + id;
		// The portrait loads after the row is returned, so the row can appear before its texture
		// is set.
		yield return StartCoroutine (G.ResourceManager.ProcessLoadTankPortrait (request));
		tank.mainTexture = request.Result;
		tank.MakePixelPerfect ();
		tank.transform.localScale = new Vector3 (0.12f, 0.12f, 0.12f);
	}

    GameObject OnShowCategory(int id)
    {
		GameObject go = NGUITools.AddChild(Slots.gameObject, CategoryTemplate);
        HordeWeeklyCategoryTemplateAccessor accessor = go.GetComponent<HordeWeeklyCategoryTemplateAccessor>();
        // Week index 0 gets a fixed title, and index n shows n + 1 as its week count; for example,
        // id 200 shows 3.
        int weeksBefore = (id / 100) + 1;
        if (weeksBefore == 1)
        {
            accessor.Title.text = Nls.Str("지난 주");
        }
        else
        {
            accessor.Title.text = Nls.Format("{0}주 전", (id / 100) + 1);
        }
        go.SetActive(true);
        return go;
    }

    void OnHideItem(int id, GameObject go)
    {
        // Rows are destroyed when hidden and built again from templates when shown.
        UnityEngine.Object.DestroyObject(go);
    }
}
