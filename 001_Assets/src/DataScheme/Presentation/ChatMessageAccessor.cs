/*
 * Holds Inspector-assigned references for one chat message: the message object, main, additional
 * and uncolored message labels, an item link group with background, grade, name and star, and the
 * user's icon.
 */
using UnityEngine;

public class ChatMessageAccessor : MonoBehaviour
{
    public UnityEngine.GameObject ChatMessage;
    public UILabel AdditionalMessageLabel;
    public UnityEngine.GameObject ItemLink;
    public UISprite ItemLink_Background;
    public UILabel ItemLink_GradeLabel;
    public UILabel ItemLink_NameLabel;
    public UISprite ItemLink_StarSprite;
    public UILabel MessageLabel;
    public UISprite MyUserIcon;
    public UILabel NoColorMessageLabel;
}
