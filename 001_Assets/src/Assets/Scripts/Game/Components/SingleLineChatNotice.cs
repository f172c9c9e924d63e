/*
 * Shows a one-line preview of the latest chat message from a listened channel beside an icon, and
 * hides the icon once a timer runs out; tapping the icon opens the chat dialog. Awake prepares the
 * message view. Start creates the timer before subscribing to messages, so OnMessageReceived
 * always has a timer to restart, and OnDestroy unsubscribes.
 */
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class SingleLineChatNotice : MonoBehaviour
{
    public GameObject MessageIcon;
    public PrefabInstance ChatMessagePrefab;
    private ChatMessage _chatMessage;
    private ActiveTimer _showTimer;

    #region MonoBehaviour

    public void Awake()
    {
        _chatMessage = ChatMessagePrefab.GetInstance().GetComponent<ChatMessage>();
        // The preview label's collider is turned off so that the label does not take clicks.
        _chatMessage.Accessor.MessageLabel.GetComponent<BoxCollider>().enabled = false;

        UIEventListener.Get(MessageIcon.gameObject).onClick = OnMessageClick;
    }

    public void Start()
    {
        _chatMessage.gameObject.SetActive(true);
        _showTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
        G.ChatManager.MessageReceived += OnMessageReceived;
    }

    public void Update()
    {
        if (!_showTimer.Active)
        {
            MessageIcon.SetActive(false);
        }
    }

    public void OnDestroy()
    {
        G.ChatManager.MessageReceived -= OnMessageReceived;
    }

    #endregion

    #region Public Method

    public void OnMessageReceived(string channel, int id, ChatMessageInfo info)
    {
        // The user's own character-acquired messages are skipped while a GameScene is active.
        if (ChatMessage.IsCharacterAcquiredMessage(info) &&
            info.Uid == G.Uid && G.ActiveSceneObject is GameScene)
        {
            return;
        }

        if (!G.ChatManager.IsListeningChannel(channel))
        {
            return;
        }

        MessageIcon.SetActive(true);
        _chatMessage.SetMessage(info, ChatMessage.Style.Small);
        // Each new message restarts the timer, so the icon stays visible until the configured
        // duration passes without a newer message.
        _showTimer.Start((float)G.GameSettings.SingleLineChatNoticeShowDuration.TotalSeconds);
    }

    private void OnMessageClick(GameObject sender)
    {
        if (G.ActivePageNavigator != null)
        {
            G.UiManager.ShowModalRoot<ChatDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        }
    }
    #endregion
}
