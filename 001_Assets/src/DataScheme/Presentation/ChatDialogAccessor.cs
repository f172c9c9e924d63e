/*
 * Holds Inspector-assigned references for a chat dialog. These include a channel change input with
 * its labels, and a channel menu with add, rename, hide, leave and user list controls. There are
 * also buttons for the menu, user list, confirm and channel creation, a message input, a message
 * slot container and frame, tab buttons with a template, and a title.
 */
using UnityEngine;

public class ChatDialogAccessor : MonoBehaviour
{
    public UIInput ChannelChangeInput;
    public UILabel ChannelChangeInput_ChannelLabel;
    public UILabel ChannelChangeInput_FixedLabel;
    public UnityEngine.GameObject ChannelMenu;
    public UIButton ChannelMenu_AddRequestButton;
    public UIInput ChannelMenu_ChannelNameChangeInput;
    public UILabel ChannelMenu_ChannelNameChangeInput_ChangeLabel;
    public UIButton ChannelMenu_HideChannelMenuButton;
    public UIButton ChannelMenu_LeaveButton;
    public UIButton ChannelMenu_UserListButton;
    public UIButton ChannelMenuButton;
    public UIButton ChannelUserListButton;
    public UIButton ConfirmButton;
    public UnityEngine.GameObject ConfirmButton_Notice;
    public UILabel ConfirmButton_Notice_Label;
    public UIButton CreateChatChannelButton;
    /// <summary>
    /// An NGUI UIInput; its display label is kept separately in MessageInput_Label.
    /// </summary>
    public UIInput MessageInput;
    public UILabel MessageInput_Label;
    public UnityEngine.GameObject MessageSlots;
    public UISprite MessageSlotsFrame;
    public UnityEngine.GameObject TabButtons;
    public UIButton TabButtonTemplate;
    public UnityEngine.GameObject Title;
}
