/*
 * Shows the event hall of fame as a virtual scrolling list, with one header row per event followed
 * by one row per ranker. Opening the page asks the server for the rankings at most once every five
 * minutes. The results go into static fields shared by every instance, the rankers' user digests
 * are loaded, and then the row list is rebuilt. Rows are created only when the virtual view shows
 * them and destroyed when it hides them, and each row id encodes both the event index and the
 * rank.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class HallOfFameDialog_Event : TabPage
{
	/// <summary>
	/// Row heights passed to Slots.AddItem: ranker rows are 80 units tall and headers are 60.
	/// </summary>
	private const int SlotSize = 80;
	private const int CategorySize = 60;

	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject CategoryTemplate;
	public GameObject CharacterSlotTemplate;

	/// <summary>
	/// Static, so the five-minute refresh throttle and the cached lists survive the page being
	/// closed and reopened; Awake creates the timer once.
	/// </summary>
	private static ActiveTimer _updateTimer;
	/// <summary>
	/// Indexed in parallel with _eventHallOfFame: header row i reads entry i of this list.
	/// </summary>
	private static List<FestivalRegionPair> _eventList;
	private static List<HallOfFameList> _eventHallOfFame;

	private void Awake()
	{
		// The virtual view calls these to build rows as they scroll into sight and to tear them
		// down as they leave.
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;

		if (_updateTimer == null)
			_updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
	}

	public override void OnPageShow(object parameter)
	{
		StartCoroutine(PrepareListAndShow());
	}

	private IEnumerator PrepareListAndShow()
	{
		if (G.Comm != null)
		{
			// While the timer runs, the cached lists are reused without a request; if G.Comm is
			// null, whatever was cached is shown as is.
			if (!_updateTimer.Active)
			{
				Communicator.Call call = new Communicator.Call(new PqEventHallOfFame());
				yield return StartCoroutine(G.ChannelSend(call));

				// Only a positive reply code replaces the cached lists and starts the timer, so a
				// failed request keeps the previous data and retries on the next show.
				if (0 < call.Reply.Code)
				{
					_updateTimer.Start((float)TimeSpan.FromMinutes(5).TotalSeconds);

					_eventList = (((PrEventHallOfFame)call.Reply.Message)).EventList;
					_eventHallOfFame = (((PrEventHallOfFame)call.Reply.Message)).RankerList;
				}
			}

			if (_eventHallOfFame != null)
			{
				// Digests are fetched before the rows are built so OnShowRanker can read names and
				// photos from the cache synchronously.
				List<int> uids = _eventHallOfFame.Where(r => r.Rankers != null).SelectMany(r => r.Rankers.Values.Select(c => c.Uid)).ToList();
				yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));
			}
		}

		ShowItems();
	}

	private void ShowItems()
	{
		Slots.Clear();

		if (_eventHallOfFame != null)
		{
			for (int i = 0; i < _eventHallOfFame.Count; ++i)
			{
				// Ids encode position: header i gets i*100 and its j-th ranker gets i*100+j, with
				// j starting at 1. For example, the third ranker of the second event is 103. Ids
				// stay distinct only while each list holds fewer than 100 rankers.
				Slots.AddItem(i * 100, CategorySize);
				if (_eventHallOfFame[i].Rankers != null)
					for (int j = 1; j <= _eventHallOfFame[i].Rankers.Count; ++j)
						Slots.AddItem(i * 100 + j, SlotSize);
			}
		}
	}

	private GameObject OnShowItem(int id)
	{
		// A remainder of 0 marks a header; for id 103 the remainder 3 selects a ranker.
		if ((id % 100) != 0)
			return OnShowRanker(id);
		else
			return OnShowCategory(id);
	}

	private GameObject OnShowRanker(int id)
	{
		GameObject instance = NGUITools.AddChild(Slots.gameObject, SlotTemplate);

		// For id 103 this reads list 1 with ranker key 2, and the rank text below shows 3.
		HallOfFameData data = _eventHallOfFame[id / 100].Rankers[id % 100 - 1];
		UserDigestData digest = G.UserDigestCache.Get(data.Uid);

		EventHallOfFameSlotTemplateAccessor slot = instance.GetComponent<EventHallOfFameSlotTemplateAccessor>();

		// A ranker missing from the digest cache gets an empty name and keeps the template's
		// picture.
		if (digest != null)
			slot.Profile_Texture.GetComponent<WebTexture>().Url = digest.PhotoUrl;
		slot.Ranking.text = Nls.Format("{0}위", (id % 100));
		slot.Name.text = (digest != null ? digest.Name : string.Empty);
		slot.Profile.BindOnClick((v) => HallOfFameDialog.OnProfileClick(v), data.Uid);
		slot.Score.text = string.Format("{0}", data.Score);

		// Null characters stay as null entries, so the array keeps the team's slot layout when the
		// team attack power is computed.
		GameCommon.Model.UserItem[] member = data.Info.Characters.Select(c =>
		{
			if (c == null)
				return null;
			short level = c.Level;
			byte transcendence = (byte)c.Transcendence;
			return new GameCommon.Model.UserItem(Clock.ServiceNow, c.CharacterId, 0, level, 0, c.PowerLevel, transcendence, 0, c.AwakeningData);
		}).ToArray();

		slot.TeamATK.text = string.Format("{0}", GameRule.Data.GetTeamAttackPower(member));

		float pos = 0.0f;
		// Null or zero-id slots are skipped, and pos advances only for drawn ones, so portraits
		// pack left at 65-unit steps. i still counts the skipped slots, so the leader and friend
		// backgrounds follow the raw slot positions 0 and 4.
		for (int i = 0; i < data.Info.Characters.Count; ++i)
		{
			HallOfFameData.Character character = data.Info.Characters[i];
			if (character == null || character.CharacterId == 0)
				continue;

			GameObject instanceSub = NGUITools.AddChild(slot.CharacterPlace, CharacterSlotTemplate);
			instanceSub.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			instanceSub.transform.SetLocalPositionX(pos);

			HallOfFameCharacterSlotTemplateAccessor slotSub = instanceSub.GetComponent<HallOfFameCharacterSlotTemplateAccessor>();

			CharacterSlot characterSlot = slotSub.CharacterSlot;
			int characterId = character.CharacterId;
			characterSlot.AwakeningData = character.AwakeningData;
		    characterSlot.CharacterId = characterId;
			characterSlot.Level = character.Level;
            characterSlot.PowerLevel = character.PowerLevel;
			characterSlot.Transcendence = character.Transcendence;

			characterSlot.StarsRoot.gameObject.SetActive(false);
			characterSlot.LevelText.gameObject.SetActive(false);

			slotSub.LeaderBack.gameObject.SetActive(0 == i);
			slotSub.FriendBack.gameObject.SetActive(4 == i);

			// The tag shows when none of the local user's items carries this character id.
			slotSub.Tag.SetActive(G.Uc.Items.Values.All(c => c.CharacterId != characterId));

			characterSlot.BindClickToHallOfFameDetailDialog();

			slotSub.gameObject.SetActive(true);

		    pos += 65.0f;
		}

		// The tank picture loads asynchronously and may arrive after the row is already visible.
		StartCoroutine(ProcessLoadTankPortrait(slot.Tank, data.Info.TankId));

		// Pointing every child's drag forwarder, inactive ones included, at the list lets it
		// scroll when a drag starts on a row's buttons.
		foreach (UIDragForwarder dragForwarder in slot.GetComponentsInChildren<UIDragForwarder>(true))
			dragForwarder.Target = Slots;

		instance.SetActive(true);

		return instance;
	}

	private IEnumerator ProcessLoadTankPortrait(UITexture tank, int id)
	{
		ResourceRequest<Texture2D> asyncLoad = new ResourceRequest<Texture2D> { Id = "TankPortrait_" + id, };
		yield return StartCoroutine(G.ResourceManager.ProcessLoadTankPortrait(asyncLoad));

		tank.mainTexture = asyncLoad.Result;
		// Pixel-perfect sizing runs first, so the 0.12 scale applies to the texture's native size.
		tank.MakePixelPerfect();
		tank.transform.localScale = new Vector3(0.12f, 0.12f, 0.12f);
	}

	private GameObject OnShowCategory(int id)
	{
		GameObject instance = NGUITools.AddChild(Slots.gameObject, CategoryTemplate);

		FestivalRegionPair data = _eventList[id / 100];

		EventCategoryTemplateAccessor category = instance.GetComponent<EventCategoryTemplateAccessor>();

		Region region = Region.Table.TryGet(data.RegionId);
		Character character = Character.Table[region.MascotCharacterId].BaseCharacter;
		// The mascot's name is prefixed with its element colour as an NGUI colour tag.
		category.Title.text = Nls.Format("{0} 강림!", "[" + character.Element.GetColor().GetRgbHexString() + "]" + character.Name);
		instance.SetActive(true);

		return instance;
	}

	private void OnHideItem(int id, GameObject go)
	{
		// Rows are not pooled: each hide destroys the object, and each show builds a new one from
		// the cached data.
		DestroyObject(go);
	}
}
