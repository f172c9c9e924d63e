/*
 * Holds Inspector-assigned references for a transcend result dialog. These cover the character
 * portrait, name, shadow and stars, a close button, a frame, lucky bonus labels, and before and
 * after level labels with a ChangeSignArrow and a description label.
 */
using UnityEngine;

public class CharacterTranscendResultDialogAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Character;
    public UILabel Character_NameLabel;
    public UISpine Character_Portrait;
    public UISprite Character_Shadow;
    public UISprite Character_StarImageTemplate;
    public UnityEngine.GameObject Character_StarsRoot;
    public UIButton CloseButton;
    public UnityEngine.GameObject Frame;
    public UnityEngine.GameObject LuckyBonus;
    public UILabel LuckyBonus_ExpBonusLabel;
    /// <summary>
    /// Field names such as LuckyBonus_SeccessLabel and SkipDesciption are the keys Unity serializes
    /// by, so renaming them drops their Inspector assignment unless FormerlySerializedAs is added.
    /// </summary>
    public UILabel LuckyBonus_SeccessLabel;
    public UILabel SkipDesciption;
    public UnityEngine.GameObject Stats;
    public ChangeSignArrow ChangeSignArrow;
    public UILabel DescLabel;
    public UnityEngine.GameObject StatsAfter;
    public UILabel StatsAfter_LevelLabel;
    public UnityEngine.GameObject StatsBefore;
    public UILabel StatsBefore_LevelLabel;
}
