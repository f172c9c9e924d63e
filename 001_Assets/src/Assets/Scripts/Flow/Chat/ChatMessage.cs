/*
 * Fills one chat line's widgets from a ChatMessageInfo. SetMessage picks a renderer by message
 * type, and splits notices further into character-acquired, product-acquired and plain notices.
 * Apart from an early return when a character is missing from its table, each renderer sets the
 * MessageLabel text and overflow, moves the ChatMessage transform, and shows or hides the user
 * icon, uncolored label, item link and trailing label, so nothing set by an earlier call stays
 * visible. The acquisition renderers fill the link labels before BuildItemLink lays them out. The
 * click handlers bound in Awake read the url tags these renderers embed in label text.
 */
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class ChatMessage : MonoBehaviour
{
    /// <summary>
    /// Local X of the ChatMessage transform for every message type; the local user's own chat adds
    /// 33 (-502 + 33 = -469) while MyUserIcon is shown.
    /// </summary>
    private const float MessageDefaultOffset = -502;

    /// <summary>
    /// Holds every widget written here; Awake binds clicks on two of them, so it must be assigned
    /// before Awake runs.
    /// </summary>
    public ChatMessageAccessor Accessor;

    /// <summary>
    /// 메시지 박스가 가질 수 있는 최대 너비, 너비가 0이하인 경우 따로 제한을 두지 않음.
    /// </summary>
    public int MaxWidth;

    public enum Style
    {
        None,
        Small,
        Large,
    }

    /// <summary>
    /// Binds the click handlers once; both handlers depend on url tags written into label text by
    /// the renderers below.
    /// </summary>
    public void Awake()
    {
        Utility.BindOnClick(Accessor.MessageLabel, OnMessageLabelClicked);
        Utility.BindOnClick(Accessor.ItemLink, OnItemLinkClicked);
    }

    /// <summary>
    /// SetMessage tests this before IsProductAcquiredMessage, so a character notice with a known
    /// acquisition source still renders as a character message.
    /// </summary>
    public static bool IsCharacterAcquiredMessage(ChatMessageInfo info)
    {
        return info.Type == ChatMessageType.Notice &&
               info.Goods.Type == GoodsType.Character;
    }

    /// <summary>
    /// True for any notice whose acquisition source isn't Unknown, whatever its goods type.
    /// </summary>
    public static bool IsProductAcquiredMessage(ChatMessageInfo info)
    {
        return info.Type == ChatMessageType.Notice &&
               info.GoodsAcquiredSource != ChatMessageInfo.GoodsAcquiredType.Unknown;
    }

    /// <summary>
    /// Null info returns with no change; a type missing from the switch also leaves the widgets as
    /// they were.
    /// </summary>
    public void SetMessage(ChatMessageInfo info, Style style = Style.Large)
    {
        if (info == null)
            return;

        switch (info.Type)
        {
            case ChatMessageType.Notice:
                if (IsCharacterAcquiredMessage(info))
                    SetCharacterAcquiredMessage(info);
                else if (IsProductAcquiredMessage(info))
                    SetProductAcquiredMessage(info);
                else
                    SetNoticeMessage(info);
                break;
            case ChatMessageType.Admin:
                SetAdminMessage(info);
                break;
            case ChatMessageType.UserChat:
                SetUserChatMessage(info);
                break;
            case ChatMessageType.Tip:
                SetTipMessage(info);
                break;
        }
    }

    /// <summary>
    /// With a positive MaxWidth the label wraps and grows in height, its width set so that local X
    /// plus width equals MaxWidth: MaxWidth 600 at local X 40 gives width 560. At 0 or below the
    /// label resizes freely.
    /// </summary>
    private void SetNoticeMessage(ChatMessageInfo info)
    {
        if (MaxWidth > 0)
        {
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            Accessor.MessageLabel.width = MaxWidth - (int) Accessor.MessageLabel.transform.localPosition.x;
        }
        else
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;

        // The color tag is never closed, so it also colors the message text after the prefix.
        Accessor.MessageLabel.text = "[f0ac54]" + Nls.Str("[알림]") + " " + info.Message;

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, MessageDefaultOffset);

        Accessor.MyUserIcon.gameObject.SetActive(false);
        Accessor.NoColorMessageLabel.gameObject.SetActive(false);
        Accessor.ItemLink.SetActive(false);
        Accessor.AdditionalMessageLabel.gameObject.SetActive(false);
    }

    private void SetCharacterAcquiredMessage(ChatMessageInfo info)
    {
        // An id missing from Character.Table returns before any widget is touched, leaving the
        // previous content in place.
        var character = Character.Table.TryGet(info.Goods.Value);
        if (null == character)
            return;

        // Another user's name is wrapped in a url tag carrying their uid, which
        // OnMessageLabelClicked parses back into an int; the local user's own name gets no link.
        var isMyMessage = info.Uid == G.Uid;
        var userName = isMyMessage
            ? string.Format("{0}", info.Name)
            : string.Format("[url={0}][u]{1}[/u][/url]", info.Uid, info.Name);

        Accessor.NoColorMessageLabel.gameObject.SetActive(false);

        Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        // The sentence is split over three widgets: this user part, the item link, and
        // AdditionalMessageLabel, which BuildItemLink places after the link.
        Accessor.MessageLabel.text = Nls.Format("[6aecea]{0}[-]님이", userName);

        // The url tag starts at character index 0, which is where OnItemLinkClicked looks for the
        // character id.
        Accessor.ItemLink_NameLabel.text = string.Format("[url={0}]{1}[/url]", info.Goods.Value, character.Name);
        Accessor.ItemLink_GradeLabel.text = string.Format("X{0}", character.Grade);
        Accessor.AdditionalMessageLabel.text = Nls.Format("을 {0}획득했습니다.", GetAdditionalMessage(info));

        // Called after the name and grade labels get their text, since it reads their widths.
        BuildItemLink(true);

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, MessageDefaultOffset);
        Accessor.MyUserIcon.gameObject.SetActive(false);
        Accessor.ItemLink.SetActive(true);
        Accessor.ItemLink_StarSprite.spriteName = "Grade_Star";
        Accessor.AdditionalMessageLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses the same three-part sentence as the character case. An AccCrashsaleTicket shows its
    /// localized type name, the amount in the grade label and an icon, laid out with the grade
    /// part; any other goods show only their localized name, with blank grade and sprite, laid out
    /// without it.
    /// </summary>
    private void SetProductAcquiredMessage(ChatMessageInfo info)
    {
        var isMyMessage = info.Uid == G.Uid;
        var userName = isMyMessage
            ? string.Format("{0}", info.Name)
            : string.Format("[url={0}][u]{1}[/u][/url]", info.Uid, info.Name);

        Accessor.NoColorMessageLabel.gameObject.SetActive(false);

        Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        Accessor.MessageLabel.text = Nls.Format("[6aecea]{0}[-]님이", userName);
        Accessor.AdditionalMessageLabel.text = Nls.Format("을 {0}획득했습니다.", GetAdditionalMessage(info));

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, MessageDefaultOffset);
        Accessor.MyUserIcon.gameObject.SetActive(false);
        Accessor.AdditionalMessageLabel.gameObject.SetActive(true);
        if (info.Goods.Type == GoodsType.AccCrashsaleTicket)
        {
            Accessor.ItemLink_NameLabel.text = string.Format("{0}", info.Goods.Type.ToLocaleString());
            Accessor.ItemLink_GradeLabel.text = string.Format("{0}", info.Goods.Value);
            Accessor.ItemLink.SetActive(true);
            Accessor.ItemLink_StarSprite.spriteName = "Icon_Event_Gold";
            BuildItemLink(true);
        }
        else
        {
            Accessor.ItemLink_NameLabel.text = string.Format("{0}", info.Goods.ToLocaleString());
            Accessor.ItemLink_GradeLabel.text = string.Empty;
            Accessor.ItemLink_StarSprite.spriteName = string.Empty;
            Accessor.ItemLink.SetActive(true);
            BuildItemLink(false);
        }
    }

    /// <summary>
    /// Returns a source phrase with a trailing space for the acquired suffix; Unknown or any
    /// unlisted source gives an empty string, so the suffix has no source part. CashSpecialBox
    /// reads Gacha.Table indexed by info.StageId, the field StageDrop uses for its stage.
    /// </summary>
    private static string GetAdditionalMessage(ChatMessageInfo info)
    {
        switch (info.GoodsAcquiredSource)
        {
            case ChatMessageInfo.GoodsAcquiredType.Evolution:
                return Nls.Str("[+co]진화[-]로") + " ";
            case ChatMessageInfo.GoodsAcquiredType.Gacha:
                return Nls.Str("[+co]뽑기[-]로") + " ";
            case ChatMessageInfo.GoodsAcquiredType.StageDrop:
                return Nls.Format("{0}에서",
                    "[+co]" + GetStageName(info.StageId) + "[-]") + " ";
            case ChatMessageInfo.GoodsAcquiredType.GachaSpecialBox:
                return Nls.Str("[+co]대박상자[-]로") + " ";
            case ChatMessageInfo.GoodsAcquiredType.CashSpecialBox:
                return Nls.Format("{0}으로",
                    "[+co]" + Gacha.Table[info.StageId].Name + "[-]") + " ";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// An id missing from Stage.Table gives "???"; every event-region stage shares one localized
    /// label instead of its own name, and every found name is wrapped in a color tag inside the
    /// caller's tag.
    /// </summary>
    private static string GetStageName(int stageId)
    {
        var stage = Stage.Table.TryGet(stageId);
        if (null == stage)
            return "???";

        string stageName;

        if (stage.Type == RegionType.Event)
            stageName = Nls.Str("이벤트지역");
        else
            stageName = stage.GetFullName();

        return string.Format("[6aecea]{0}[-]", stageName);
    }

    /// <summary>
    /// Lays the link out left to right: the star sits 11 past the name width and the grade 2 past
    /// the star. Example: name width 80 and a sprite width 20 at scale 1.5 give starWidth 30, star
    /// at 91 and grade at 123. With grade width 24 the link is 123 + 24 + 10 = 157 wide, or 91 + 10
    /// = 101 without description. With MessageLabel width 200 the link sits at 200 and the trailing
    /// label at 357.
    /// </summary>
    private void BuildItemLink(bool hasDescription)
    {
        // Basic padding size
        const int padding = 10;

        // Item Name
        var itemNameWidth = Accessor.ItemLink_NameLabel.width;

        // Star image
        var starScale = Accessor.ItemLink_StarSprite.transform.localScale.x;
        // The widget width doesn't include the transform scale, so it is multiplied in; the cast
        // truncates toward zero.
        var starWidth = (int) (Accessor.ItemLink_StarSprite.width * starScale);
        var starPositionX = itemNameWidth + 11;

        // Set Star Position
        Utility.SetLocalPositionX(Accessor.ItemLink_StarSprite.transform, starPositionX);

        // Set Level Position
        Utility.SetLocalPositionX(Accessor.ItemLink_GradeLabel.transform, starPositionX + starWidth + 2);

        var messageLabelWidth = Accessor.MessageLabel.width;

        Utility.SetLocalPositionX(Accessor.ItemLink.transform, messageLabelWidth);

        var gradeWidth = Accessor.ItemLink_GradeLabel.width;
        // Without description the width ends just past the star position and ignores the sprite
        // and grade label, which SetProductAcquiredMessage leaves blank in that case.
        var itemLinkWidth = hasDescription
            ? starPositionX + starWidth + 2 + gradeWidth + padding
            : starPositionX + padding;

        Accessor.ItemLink.GetComponent<UIWidget>().width = itemLinkWidth;
        Accessor.ItemLink_Background.width = itemLinkWidth;

        // Set additional label position
        Utility.SetLocalPositionX(Accessor.AdditionalMessageLabel.transform, messageLabelWidth + itemLinkWidth);
    }

    /// <summary>
    /// Same width handling as SetNoticeMessage; unlike the notice and tip prefixes, the fixed [GM]
    /// prefix isn't passed through Nls.
    /// </summary>
    private void SetAdminMessage(ChatMessageInfo info)
    {
        if (MaxWidth > 0)
        {
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            Accessor.MessageLabel.width = MaxWidth - (int) Accessor.MessageLabel.transform.localPosition.x;
        }
        else
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;

        Accessor.MessageLabel.text = string.Format("[f6ff97][GM] {0}", info.Message);

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, MessageDefaultOffset);
        Accessor.MyUserIcon.gameObject.SetActive(false);
        Accessor.NoColorMessageLabel.gameObject.SetActive(false);
        Accessor.ItemLink.SetActive(false);
        Accessor.AdditionalMessageLabel.gameObject.SetActive(false);
    }

	/// <summary>
	/// Puts the name in MessageLabel and the body in NoColorMessageLabel, placed at an X equal to
	/// MessageLabel's width. The local user's name gets its own color tag inside the outer one and
	/// no link; other users get a uid url tag.
	/// </summary>
	private void SetUserChatMessage(ChatMessageInfo info)
    {
        var isMyMessage = info.Uid == G.Uid;
        var userName = isMyMessage
            ? string.Format("[9bee4b]{0}:[-]", info.Name)
            : string.Format("[url={0}][u]{1}[/u][/url]:", info.Uid, info.Name);

		Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
		Accessor.MessageLabel.text = string.Format("[faecdb]{0}[-]", userName);

        Accessor.NoColorMessageLabel.gameObject.SetActive(true);
        // Only other users' text goes through WordChecker.Filter; the local user's own text is
        // shown as sent.
        Accessor.NoColorMessageLabel.text = isMyMessage ? info.Message : GameCommon.Utility.WordChecker.Filter(info.Message);

        Utility.SetLocalPositionX(Accessor.NoColorMessageLabel.transform, Accessor.MessageLabel.width);

        var messageOffset = MessageDefaultOffset + (isMyMessage ? 33 : 0);

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, messageOffset);
        Accessor.MyUserIcon.gameObject.SetActive(isMyMessage);
        Accessor.ItemLink.SetActive(false);
        Accessor.AdditionalMessageLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Identical to SetNoticeMessage except for the prefix text.
    /// </summary>
    private void SetTipMessage(ChatMessageInfo info)
    {
        if (MaxWidth > 0)
        {
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            Accessor.MessageLabel.width = MaxWidth - (int) Accessor.MessageLabel.transform.localPosition.x;
        }
        else
            Accessor.MessageLabel.overflowMethod = UILabel.Overflow.ResizeFreely;

        Accessor.MessageLabel.text = "[f0ac54]" + Nls.Str("[팁]") + " " + info.Message;

        Utility.SetLocalPositionX(Accessor.ChatMessage.transform, MessageDefaultOffset);

        Accessor.MyUserIcon.gameObject.SetActive(false);
        Accessor.NoColorMessageLabel.gameObject.SetActive(false);
        Accessor.ItemLink.SetActive(false);
        Accessor.AdditionalMessageLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while the active scene is a GameScene. Otherwise takes the url under the last touch,
    /// skips plain text, and parses the url as the uid written by the name formatting to open
    /// UserInfoDialog as a modal over a black curtain.
    /// </summary>
    private void OnMessageLabelClicked(GameObject sender)
    {
		if (G.ActiveSceneObject is GameScene)
			return;

        var url = Accessor.MessageLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
        if (string.IsNullOrEmpty(url))
            return;

		UserInfoDialog.Argument argv = new UserInfoDialog.Argument();
		argv.Uid = int.Parse(url);
		G.UiManager.ShowModalRoot<UserInfoDialog>(argv, UiManager.ShowModalOption.BlackCurtain);
	}

    /// <summary>
    /// Ignored in a GameScene, when index 0 of the name label holds no numeric url, or when the id
    /// isn't in Character.Table. The detail dialog opens with a null argument and then receives the
    /// id through SetCardBook; a null dialog stops there.
    /// </summary>
    private void OnItemLinkClicked(GameObject sender)
    {
        if (G.ActiveSceneObject is GameScene)
            return;

        var label = Accessor.ItemLink_NameLabel;

        var url = label.GetUrlAtCharacterIndex(0);
        int characterId;
        if (string.IsNullOrEmpty(url) || !int.TryParse(url, out characterId))
            return;

        var character = Character.Table.TryGet(characterId);
        if (null == character)
            return;

        var dialog = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if (dialog == null)
            return;

        ((CharacterDetailDialog) dialog.Dialog).SetCardBook(characterId);
    }
}
