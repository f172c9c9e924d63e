/*
 * Holds Inspector-assigned references for a contents info dialog: a caption, a CharacterPortrait,
 * a contents group with background, title and description, and a tip group with background,
 * description and icon.
 */
using UnityEngine;

public class ContentsInfoDialogAccessor : MonoBehaviour
{
    public UILabel CaptionLabel;
    public CharacterPortrait CharacterPortrait;
    public UnityEngine.GameObject Contents;
    public UISprite Contents_Background;
    public UILabel Contents_DescLabel;
    public UISprite Contents_TitleBackground;
    public UILabel Contents_TitleLabel;
    public UnityEngine.GameObject Tip;
    public UISprite Tip_Background;
    public UILabel Tip_DescLabel;
    public UISprite Tip_Icon;
}
