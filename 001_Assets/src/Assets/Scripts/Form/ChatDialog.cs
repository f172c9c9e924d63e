/*
 * Shows the chat window: a column of channel tabs (guild, normal, private) and a virtual scroll
 * list holding the messages of the channel currently selected in G.ChatManager. Awake caches the
 * scroll view. OnShow binds its show and hide callbacks, rebuilds the tabs with InitTabButtons and
 * fills the list with SetPage. Most actions that change channels (changing the channel number,
 * leaving, renaming, accepting requests, guild changes) end with that same InitTabButtons then
 * SetPage pair. Message slots are pooled in _itemCache. Negative item ids mark spacer entries that
 * make room for tall messages.
 */
using Common.Logging;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChatDialog : UiDialog 
{
	private const int SlotMargin = 12;

	public ChatDialogAccessor Accessor;

	public PrefabInstance MessageSlotTemplatePrefab;

	/// <summary>
	/// Created from MessageSlotTemplatePrefab on first access through MessageSlotTemplate, then
	/// reused as the source for every new slot.
	/// </summary>
	private GameObject _messageSlotTemplate;

	private UIScrollVirtualView _messageScrollView;

	private GameSceneStageClearListener _stageClearListener;

	/// <summary>
	/// One shared empty child object that OnShowItem returns for every negative (spacer) id.
	/// </summary>
	private GameObject _chatMessageDummy;

	/// <summary>
	/// Hidden slot objects returned by OnHideItem; OnShowItem takes from the end before
	/// instantiating new ones.
	/// </summary>
	private readonly List<GameObject> _itemCache = new List<GameObject>();

	private readonly List<ChatMessage> _chatMessages = new List<ChatMessage>();

	// Tab Buttons 정보를 저장하고 있는 List. Channel Name과 GameObject로 구성.
	private readonly List<KeyValuePair<string, GameObject>> _channelTabButtons = new List<KeyValuePair<string, GameObject>>();

	public GameObject MessageSlotTemplate
	{
		// The first read instantiates the prefab; Start reads it to localize the template before
		// any slot is cloned from it.
		get { return _messageSlotTemplate ?? (_messageSlotTemplate = MessageSlotTemplatePrefab.GetInstance().gameObject); }
	}

	public void Awake()
	{
		// Must run before OnShow, which assigns callbacks on this cached scroll view.
		_messageScrollView = Accessor.MessageSlots.GetComponent<UIScrollVirtualView>();

        G.ChatManager.SelectNormalChannel();
    }

    public void Start()
	{
		Accessor.MessageInput.selectAllTextOnFocus = true;
		// Placeholder shows the valid range, e.g. "1~5" when ChatChannelMaxCount is 5.
		Accessor.ChannelChangeInput.defaultText = string.Format("1~{0}", GameRule.Data.ChatChannelMaxCount);
		G.UiManager.LocalizeUi(MessageSlotTemplate);
	}

	public void OnEnable()
	{
		// Paired with OnDisable so each enable cycle adds exactly one handler and listener set.
		G.ChatManager.MessageReceived += OnMessageReceived;
		G.EventSystem.RegisterListener<UserChatChangeEvent>(OnChatChange);
		G.EventSystem.RegisterListener<GuildContextChanged>(this.OnGuildContextChanged);
	}

	public void OnDisable()
	{
		// Removes both listeners registered on this object in OnEnable.
		G.EventSystem.UnregisterListenerAll(this);
		G.ChatManager.MessageReceived -= OnMessageReceived;
	}

	public override void OnShow(object param)
	{
		_messageScrollView.OnShowItem = OnShowItem;
		_messageScrollView.OnHideItem = OnHideItem;

		// Refreshes the pending-request badge immediately rather than waiting for the next change
		// event.
		OnChatChange();

		StartCoroutine(G.ChatManager.ProcessUpdatePrivateChatRequests());

		Accessor.MessageInput.selectionStart = 0;
		var channelNumber = G.ChatManager.CurrentChannel.GetChannelNumber();
		// A channel number of zero or less leaves the input empty instead of showing "0".
		Accessor.ChannelChangeInput.value = channelNumber > 0 ? channelNumber.ToInvariantString() : null;
		Accessor.ChannelChangeInput.isSelected = false;

        Accessor.ChannelChangeInput_FixedLabel.gameObject.SetActive(G.DeveloperMode);
        Accessor.ChannelChangeInput_ChannelLabel.gameObject.SetActive(G.DeveloperMode);

        Accessor.ChannelMenu_ChannelNameChangeInput.defaultText = Nls.Format("채널 이름을 입력해주세요. ({0}자이내)", GameRule.Data.PrivateChatChannelNameMaxLength);
        Accessor.ChannelMenu_ChannelNameChangeInput_ChangeLabel.gameObject.SetActive(G.DeveloperMode);

        // A null CurrentChannel means no channel could be joined; a system notice is posted and
        // both inputs are disabled below.
        bool isEnableIput = G.ChatManager.CurrentChannel != null;
		if (!isEnableIput)
		{
			G.ChatManager.AddMessage(null, new ChatMessageInfo()
			{
				Type = ChatMessageType.System,
                Message = Nls.Str("사용자가 많아 입장할 수 없습니다. 잠시 후 다시 시도해 주세요.")
			});
		}

		Accessor.MessageInput_Label.text = Nls.Format("이 곳에 내용을 입력하세요. ({0}자 이내)", GameRule.Data.ChatMessageMaxLength);
		Accessor.MessageInput.enabled = isEnableIput;
		Accessor.ChannelChangeInput.enabled = isEnableIput;

		var gameScene = G.ActiveSceneObject as GameScene;
		if (gameScene != null)
		{
			// A new listener is attached on each show; OnHide detaches it and clears StageCleared
			// so a later stage clear cannot hide the dialog.
			_stageClearListener = new GameSceneStageClearListener();
			gameScene.Controller.AddListener(_stageClearListener);
			_stageClearListener.StageCleared += () => Hide();
		}

		InitTabButtons();
		SetPage(G.ChatManager.CurrentChannel);
	}

	private void InitTabButtons()
	{
		// Tabs are rebuilt from scratch; each entry's key is the channel name string that SetPage
		// compares with its argument to highlight the selected tab.
		Utility.DestroyChildAll(Accessor.TabButtons);
		_channelTabButtons.Clear();

		var index = 0;
		// 길드가 있는 경우, 우선 길드 채널을 보여준다.
		if (G.Uc.User.GuildId > 0)
		{
			var tabButton = NGUITools.AddChild(Accessor.TabButtons, Accessor.TabButtonTemplate.gameObject);
			// Tabs stack downward 69 units apart in creation order: with a guild and two private
			// channels the y positions are 0, -69, -138 and -207.
			Utility.SetLocalPositionXY(tabButton.transform, 0f, index++ * -69f);
			tabButton.SetActive(true);

			var channelName = ChatExtensions.GetGuildChannelName(G.Uc.User.GuildId);
			_channelTabButtons.Add(new KeyValuePair<string, GameObject>(channelName, tabButton));

			tabButton.GetComponentInChildren<UILabel>().text = Nls.Str("길드");
			tabButton.SetBoundParameter(channelName);
			tabButton.BindOnClick(this.OnTabButtonClick);
		}

		var normalTabButton = NGUITools.AddChild(Accessor.TabButtons, Accessor.TabButtonTemplate.gameObject);
		Utility.SetLocalPositionXY(normalTabButton.transform, 0f, index++ * -69f);
		normalTabButton.SetActive(true);

		// With no normal channel selected, 0 is used for both the tab's key and its label (locale
		// text followed by 0).
		var normalChannel = G.ChatManager.NormalChannel.HasValue ? G.ChatManager.NormalChannel.Value : 0;
		var normalChannelName = normalChannel.GetNormalChannelName(G.Uc.User.Locale);
		_channelTabButtons.Add(new KeyValuePair<string, GameObject>(normalChannelName, normalTabButton));

		normalTabButton.GetComponentInChildren<UILabel>().text = Nls.Str(G.Uc.User.Locale) + normalChannel;
		normalTabButton.SetBoundParameter(normalChannelName);
		normalTabButton.BindOnClick(this.OnTabButtonClick);

		// 채팅 탭 버튼은 생성된 순서대로 보여준다.
		foreach (var channel in G.ChatManager.PrivateChannels)
		{
			var tabButton = NGUITools.AddChild(Accessor.TabButtons, Accessor.TabButtonTemplate.gameObject);
			Utility.SetLocalPositionXY(tabButton.transform, 0f, index++ * -69f);
			tabButton.SetActive(true);

			var channelName = ChatExtensions.GetPrivateChannelName(channel);
			_channelTabButtons.Add(new KeyValuePair<string, GameObject>(channelName, tabButton));

			var tabButtonLabel = G.ChatManager.GetPrivateChannelName(channel);
			tabButton.GetComponentInChildren<UILabel>().text = tabButtonLabel;

			tabButton.SetBoundParameter(channelName);
			tabButton.BindOnClick(this.OnTabButtonClick);
		}
	}

	private void SetPage(string channelName)
	{
		// The channel name decides which input, buttons and message list are shown; channelNumber
		// is only used when the channel is private.
		var channelNumber = channelName.GetChannelNumber();
		// channel이 1 ~ 5인지 확인
		var isNormalChannel = channelName.IsNormalChannel();
		// channel이 guild인지 확인
		var isGuildChannel = channelName.IsGuildChannel();

		// Normal Channel일 때만 Channel Number 입력 칸을 보여준다.
		Accessor.ChannelChangeInput.gameObject.SetActive(isNormalChannel);
		// Guild Channel일 때만 Channel User List 버튼을 보여준다.
		Accessor.ChannelUserListButton.gameObject.SetActive(isGuildChannel);
		// Normal / Guild Channel이 아닐 때만 설정 버튼을 보여준다.
		Accessor.ChannelMenuButton.gameObject.SetActive(!isNormalChannel && !isGuildChannel);

		// 설정 Panel을 무조건 닫아둔다.
		Accessor.ChannelMenu.SetActive(false);

		// Tab 버튼이 눌려진 채널로 현재 채널 지정.
		if (isNormalChannel)
			G.ChatManager.SelectNormalChannel();
        else if (isGuildChannel)
            G.ChatManager.SelectGuildChannel();
        else
			G.ChatManager.SelectPrivateChannel(channelNumber);

		// 채팅 탭 버튼을 선택되게 보여준다.
		foreach (var button in _channelTabButtons)
		{
			var uiButton = button.Value.GetComponent<UIButton>();
			var sprite = button.Value.GetComponentInChildren<UISprite>();
			var label = button.Value.GetComponentInChildren<UILabel>();
			var spriteName = button.Key == channelName ? "Tab_Main_Type_01_Select" : "Tab_Main_Type_01_Normal";

			uiButton.normalSprite = spriteName;
			sprite.spriteName = spriteName;

            UiUtility.ApplyTabButtonLabel(label, button.Key == channelName);
		}

		// The view is emptied and refilled with every id of the chosen channel; each
		// AddMessageSlot also scrolls toward the newest message.
		_messageScrollView.Clear();

		if (isNormalChannel)
		{
			foreach (var messageId in G.ChatManager.MessageIdList)
				AddMessageSlot(messageId);
		}
		else if (isGuildChannel)
		{
			foreach (var messageId in G.ChatManager.GuildMessageIdList)
				AddMessageSlot(messageId);
		}
		else
		{
			foreach (var messageId in G.ChatManager.GetPrivateMessageIdList(channelNumber))
				AddMessageSlot(messageId);
		}
	}

	public override void OnHide()
	{
		// Outside a GameScene no listener was added in OnShow, so there is nothing to remove.
		var gameScene = G.ActiveSceneObject as GameScene;
		if (gameScene != null)
		{
			gameScene.Controller.RemoveListener(_stageClearListener);
			_stageClearListener.StageCleared = null;
		}
	}

	private void OnChatChange()
	{
		// Confirm Button : 초기화
		var count = G.ChatManager.PrivateChatRequestCount;
		// Shows the count of pending private chat requests, e.g. 3 displays "3"; zero hides the
		// badge.
		if (count > 0)
		{
			Accessor.ConfirmButton_Notice_Label.text = count.ToInvariantString();
			Accessor.ConfirmButton_Notice.SetActive(true);
		}
		else
		{
			// 수신한 완료 메시지가 없으면 숨긴다.
			Accessor.ConfirmButton_Notice.SetActive(false);
		}
	}

    private void OnGuildContextChanged()
    {
        // 나간 경우에만 일반 채팅으로 이동 후 초기화 한다.
        if (G.Uc.User.GuildId == 0 && G.ChatManager.CurrentChannel != null && G.ChatManager.CurrentChannel.IsGuildChannel())
        {
            G.ChatManager.SelectNormalChannel();
            this.InitTabButtons();
            this.SetPage(G.ChatManager.CurrentChannel);
        }
    }

	internal void AddMessageSlot(int id)
	{
		try
		{
			// Every item starts at 40 units high; a tall message gains extra room later through a
			// spacer inserted in OnShowItem.
			_messageScrollView.AddItem(id, 40f);
		}
		catch (ArgumentException)
		{
			// When AddItem throws ArgumentException, any entry with this id is removed and added
			// again.
			_messageScrollView.RemoveItem(id);
			_messageScrollView.AddItem(id, 40f);
		}
		// Distance of content still below the visible area, clamped at zero: content 500, offset
		// 200 and view 240 give 60; content 200 with view 240 gives -40, passed as 0.
		var outside = _messageScrollView.ContentSize - _messageScrollView.ViewOffset - _messageScrollView.ViewSize;
		_messageScrollView.Scroll(Mathf.Max(0.0f, outside));
	}

	internal GameObject OnShowItem(int id)
	{
		// Spacer ids are never backed by a message; they all render as the same empty object.
		if (id < 0)
		{
			if (_chatMessageDummy == null)
			{
				_chatMessageDummy = NGUITools.AddChild(_messageScrollView.gameObject);
			}
			return _chatMessageDummy;
		}

		GameObject go;

		// 포지션 재배치없이 리턴
		if (_itemCache.Any()) 
		{
			// Reusing the last cached object skips instantiation; its contents are overwritten by
			// SetMessage below.
			go = _itemCache[_itemCache.Count - 1];
			_itemCache.RemoveAt(_itemCache.Count - 1);
		}
		else
		{
			go = NGUITools.AddChild(_messageScrollView.gameObject, MessageSlotTemplate.gameObject);
			foreach (var forwarder in go.GetComponentsInChildren<UIDragForwarder>(true))
			{
				// New slots forward drags to the scroll view so dragging over a message still
				// scrolls the list.
				forwarder.Target = _messageScrollView;
			}
		}
		go.SetActive(true);

		var chat = go.GetComponent<ChatMessage>();

		// The id is looked up in the list of the current channel type, matching the ids SetPage or
		// OnMessageReceived added.
		if (G.ChatManager.CurrentChannel.IsNormalChannel())
		{
			chat.SetMessage(G.ChatManager.GetNormalMessage(id), ChatMessage.Style.Large);
		}
		else if (G.ChatManager.CurrentChannel.IsGuildChannel())
		{
			chat.SetMessage(G.ChatManager.GetGuildMessage(id), ChatMessage.Style.Large);
		}
		else
		{
			var channel = G.ChatManager.CurrentChannel.GetChannelNumber();
			chat.SetMessage(G.ChatManager.GetPrivateMessages(channel, id), ChatMessage.Style.Large);
		}

		// A message label taller than 28 gets a spacer of the extra height, anchored on item id +
		// 1 and keyed -id - 1, which is negative and distinct for each id. Example: id 7 with
		// label height 52 inserts spacer -8 of height 24 at item 8. The checks add at most one
		// spacer per message and only when a following message is present.
		if (chat.Accessor.MessageLabel.gameObject.activeSelf && chat.Accessor.MessageLabel.height > 28 &&
			_messageScrollView.ContainsId(id + 1) && !_messageScrollView.ContainsId(-id - 1))
		{
			_messageScrollView.InsertItem(id + 1, -id - 1, chat.Accessor.MessageLabel.height - 28);
		}
		
		return go;
	}

	internal void OnHideItem(int id, GameObject go)
	{
		// Spacers stay out of the pool, so the shared dummy is never handed out as a message slot.
		if (id < 0) return;
		go.SetActive(false);
		_itemCache.Add(go);
	}

	public void OnChannelChangeSubmit()
	{
		Accessor.ChannelChangeInput.isSelected = false; // 키보드 내려감.

		var value = Accessor.ChannelChangeInput.value;
		int channelNo;

		// 채널번호를 입력하지 않은 경우
		// 채널번호가 1 ~ 5 사이의 숫자가 아닌 경우
		if (!int.TryParse(value, out channelNo) || channelNo <= 0 || channelNo > GameRule.Data.ChatChannelMaxCount)
		{
			// 채널 번호 input에 현재 채팅하고 있는 채널을 출력
			Accessor.ChannelChangeInput.value = G.ChatManager.CurrentChannel.GetChannelNumber().ToInvariantString();
			return;
		}
		StartCoroutine(ProcessChangeChannel(channelNo));
	}

	IEnumerator ProcessChangeChannel(int channelNo)
	{
		// Waits for the chat manager's channel change to finish, then displays whatever channel is
		// current afterward.
		yield return StartCoroutine(G.ChatManager.ProcessChangeChannel(channelNo));
		Accessor.ChannelChangeInput.value = G.ChatManager.CurrentChannel.GetChannelNumber().ToInvariantString();

		InitTabButtons();
		SetPage(G.ChatManager.CurrentChannel);
	}

	private void OnTabButtonClick(GameObject go)
	{
		SetPage(go.GetBoundParameter<string>());
	}

	public void OnCreateChannelButtonClick()
	{
		// In a GameScene this button does nothing; the other channel-menu handlers below use the
		// same check.
		if (G.ActiveSceneObject is GameScene)
			return;
		StartCoroutine(ProcessCreatePrivateChannel());
	}

	IEnumerator ProcessCreatePrivateChannel()
	{
		yield return StartCoroutine(G.ChatManager.ProcessCreatePrivateChannel(delegate
			{
				InitTabButtons();
				SetPage(G.ChatManager.CurrentChannel);
			}));
	}

	public void OnConfirmButtonClick()
	{
		if (G.ActiveSceneObject is GameScene)
			return;
		StartCoroutine(ProcessGetPrivateChatRequests());
	}

	IEnumerator ProcessGetPrivateChatRequests()
	{
		var arg = new ChatManager.PrivateChatRequestListData();
		// The coroutine fills arg; a null Requests list is passed to the dialog as an empty list.
		yield return StartCoroutine(G.ChatManager.ProcessUpdatePrivateChatRequests(arg, forced: true));
		// 해당 채널에 유저 초대하는 다이얼로그 활성화
		UiDialogHandle dlg = G.UiManager.ShowModalRoot<PrivateChatConfirmDialog>(
			new PrivateChatConfirmDialog.Argument()
			{
				Requests = arg.Requests ?? new List<PrivateChatRequest>()
			}, UiManager.ShowModalOption.BlackCurtain);
		dlg.Hidden = (dialog, result) => {
			// The dialog's result is cast to bool; true causes the tabs and page to be rebuilt.
			if(result != null && (bool)result) // 1건 이상 처리되었을때, 재갱신
			{
				InitTabButtons();
				SetPage(G.ChatManager.CurrentChannel);
			}
		};
	}

    public void OnChannelMenuButtonClick()
	{
		if (G.ActiveSceneObject is GameScene)
			return;

		// Channel Menu 열고 / 닫기
		Accessor.ChannelMenu.SetActive(!Accessor.ChannelMenu.activeSelf);
	}

	public void OnHideChannelMenuClick()
	{
		// 눌려질 경우, 설정 Menu 숨김.
		Accessor.ChannelMenu.SetActive(false);
	}

	public void OnLeaveButtonClick()
	{
		if (G.ActiveSceneObject is GameScene)
			return;

		// Only a private channel can be left; for normal or guild channels the click is ignored.
		var isPrivateChannel = G.ChatManager.CurrentChannel.IsPrivateChannel();

		// 눌려진 Tab의 채팅 번호가 1 ~ 5가 아닌 경우
		if (!isPrivateChannel)
			return;

		// Captured before the question box opens, so a Yes answer leaves the channel that was
		// current when asked.
		var currentChannel = G.ChatManager.CurrentChannel.GetChannelNumber();

        Accessor.ChannelMenu.SetActive(false);

        var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("퇴장 시 목록에서 제거되고\n해당 채널에 입장 할 수 없습니다.") + "\n\n" + Nls.Str("정말 퇴장 하시겠습니까?"), Nls.Str("채널 퇴장"), UiMessageBox.QuestionType.YesNo);

        dlg.Hidden = (UiDialog dialog, object param) =>
        {
            var result = (UiMessageBox.QuestionResult)param;
            if (result == UiMessageBox.QuestionResult.Yes)
            {
                StartCoroutine(ProcessLeavePrivateChannel(currentChannel));
            }
        };
    }

	public void OnAddRequestButtonClick()
    {
        if (G.ActiveSceneObject is GameScene)
            return;

        Accessor.ChannelMenu.SetActive(false);
        G.UiManager.ShowModalRoot<AddPrivateChatRequestDialog>(new AddPrivateChatRequestDialog.Argument()
        {
            Channel = G.ChatManager.CurrentChannel.GetChannelNumber()
        }, UiManager.ShowModalOption.BlackCurtain);
    }

    public void OnUserListButtonClick()
    {
        if (G.ActiveSceneObject is GameScene)
            return;


        Accessor.ChannelMenu.SetActive(false);

        // 현재 채널 확인 (NORMAL, GUILD, PRIVATE)
        ChatChannelType type;
        if (G.ChatManager.CurrentChannel.IsNormalChannel())
            type = ChatChannelType.Normal;
        else if (G.ChatManager.CurrentChannel.IsGuildChannel())
            type = ChatChannelType.Guild;
        else
            type = ChatChannelType.Private;

        G.UiManager.ShowModalRoot<ChatUserListDialog>(new ChatUserListDialog.Argument()
        {
            Channel = G.ChatManager.CurrentChannel.GetChannelNumber(),
            Type = type
        }, UiManager.ShowModalOption.BlackCurtain);
    }

	IEnumerator ProcessLeavePrivateChannel(long channel)
	{
		//  이전 채널 번호에 대한 index찾음
		var currentChannelIndex = _channelTabButtons.FindIndex(p => p.Key == G.ChatManager.CurrentChannel);
		// 선택되어있던 채널의 차례대로 채널 이름 갖다준다.
		// -1을 하여, 현재 그 채널의 이전 채널의 이름이 나오게 한다.
		var prevChannelName = currentChannelIndex != -1 ? _channelTabButtons[currentChannelIndex - 1].Key : _channelTabButtons[0].Key;
		yield return StartCoroutine(G.ChatManager.ProcessLeavePrivateChannel(
			channel, delegate
				{
					InitTabButtons();
					SetPage(prevChannelName);
				}));
	}

	public void OnChannelChangeInputButtonClick()
	{
		// Normal Channel - Input Box Button Click
		Accessor.ChannelChangeInput_ChannelLabel.text = G.ChatManager.NormalChannel.HasValue ? G.ChatManager.NormalChannel.Value.ToString() : "1";
	}

	public void OnChannelChangeInputChanged()
	{
		string value = Accessor.ChannelChangeInput.value;
		int channelNum;

		if (!Int32.TryParse(value, out channelNum))
		{
			return;
		}

		// Values above the maximum are clamped to it while typing; non-numbers are ignored here,
		// and zero or negatives are rejected on submit.
		if (channelNum > GameRule.Data.ChatChannelMaxCount)
		{
			Accessor.ChannelChangeInput.value = GameRule.Data.ChatChannelMaxCount.ToInvariantString();
		}
		return;
	}

	public void OnMessageSubmit()
	{
		string message = Accessor.MessageInput.value;

		// Empty input sends nothing; otherwise the text is already held in message, so the field
		// can be cleared and refocused for the next line.
		if (string.IsNullOrEmpty(message))
			return;

		StartCoroutine(G.ChatManager.ProcessSendMessage(message));

		Accessor.MessageInput.value = string.Empty;
		Accessor.MessageInput.selectionStart = 0;
		Accessor.MessageInput.isSelected = true;
	}

	public void OnChannelNameInputButtonClick()
	{
		var channelNumber = G.ChatManager.CurrentChannel.GetChannelNumber();

		 string privateChannelName = G.ChatManager.GetPrivateChannelName(channelNumber);

		// Names that still begin with the localized default prefix show the input prompt instead
		// of the name itself.
		if (privateChannelName.StartsWith(Nls.Str("비공개채널")))
		{
			Accessor.ChannelMenu_ChannelNameChangeInput_ChangeLabel.text = Nls.Format("채널 이름을 입력해주세요. ({0}자이내)", GameRule.Data.PrivateChatChannelNameMaxLength);
		}
		else
		{
			Accessor.ChannelMenu_ChannelNameChangeInput_ChangeLabel.text = privateChannelName;
		}
	}

	public void OnChannelNameInputChanged()
	{
		var inputName = Accessor.ChannelMenu_ChannelNameChangeInput.value;
		int limit = GameRule.Data.PrivateChatChannelNameMaxLength;

		// 한글자리 입력하는 경우에 다른 한글이 자동으로 제한글자 수 보다 많은 경우가 생기면서 영문자 글자수가 한글의 경우 2배로 인식함
		// 변경 후 문자길이 체크 (수정하면 입력되는 글자의 길이가 2배로 계산됨)
		if (inputName.Length > limit)
		{
			// Cuts the name to PrivateChatChannelNameMaxLength characters, e.g. a limit of 10
			// keeps the first 10 of 12.
			Accessor.ChannelMenu_ChannelNameChangeInput.value = inputName.Substring(0, limit);
		}
	}

	public void OnChannelNameSubmit()
	{
		string inputName = Accessor.ChannelMenu_ChannelNameChangeInput.value;

		if (string.IsNullOrEmpty(inputName))
			return;

		// Names that are empty or over the length limit are ignored rather than truncated at
		// submit.
		if (inputName.Length > GameRule.Data.PrivateChatChannelNameMaxLength)
			return;

		// Client에 Player가 정한 채널 이름 저장
		G.ChatManager.SetPrivateChannelName(G.ChatManager.CurrentChannel.GetChannelNumber(), Accessor.ChannelMenu_ChannelNameChangeInput.value);

		var channel = G.ChatManager.CurrentChannel.GetChannelNumber();
		// Announces the rename as a system message in that private channel's own list, then
		// rebuilds the tabs so the new label appears.
		G.ChatManager.AddPrivateMessage(channel.GetPrivateChannelName(), new ChatMessageInfo()
		{
			Type = ChatMessageType.System,
            Message = Nls.Format("채널이름을 {0}로 변경하였습니다.", "[+ck]" + G.ChatManager.GetPrivateChannelName(channel) + "[-]")
		});

        InitTabButtons();
        SetPage(G.ChatManager.CurrentChannel);
    }

	public void OnMessageChanged()
	{
		// 채팅 메시지 input box에 입력 되고 있는 string 저장.
		string message = Accessor.MessageInput.value;

		if (string.IsNullOrEmpty(message))
			return;

		// The input does not enforce characterLimit itself, so longer text is cut: a limit of 50
		// turns 53 characters into the first 50.
		int limit = Accessor.MessageInput.characterLimit;

		// 문자길이 체크, 채팅 메시지 입력폼에 자동으로 문자 제한 기능이 없는 상황이라 직접 조절 해주어야 함
		// 한글자리 입력하는 경우에 다른 한글이 자동으로 제한글자 수 보다 많은 경우가 생기면서 영문자 글자수가 한글의 경우 2배로 인식함
		if (message.Length > limit)
		{
			Accessor.MessageInput.value = message.Substring(0, limit);
		}
	}

	public void OnMessageReceived(string channel, int id, ChatMessageInfo info)
	{
		// 현재 채널로 설정된 Channel Name과 Message Channel이 일치하는 경우 채팅 내용을 Client에 보여줌
		if (G.ChatManager.IsListeningChannel(channel))
		{
			AddMessageSlot(id);
		}
	}

    /// <summary>
    /// Adapts the game controller's stage-clear callback to a plain Action; OnStageClear invokes
    /// StageCleared only when it is set.
    /// </summary>
    class GameSceneStageClearListener : GameControlListener
    {
        public Action StageCleared;

        public override void OnStageClear()
        {
            if (StageCleared != null)
                StageCleared();
        }
    }
}
