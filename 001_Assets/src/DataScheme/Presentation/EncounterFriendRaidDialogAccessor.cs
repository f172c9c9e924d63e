/*
 * Holds Inspector-assigned references for a friend raid encounter dialog. These include a
 * background texture, a caption with decorations, the character portrait and shadow, close and
 * enter buttons, and a name label. It also holds clear and play reward groups, each with a
 * description and ProductSlot, and a ribbon sprite.
 */
using UnityEngine;

public class EncounterFriendRaidDialogAccessor : MonoBehaviour
{
    public UITexture Background;
    public UnityEngine.GameObject Caption;
    public UISprite Caption_DecorationLeft;
    public UISprite Caption_DecorationRight;
    public UILabel Caption_Label;
    public UnityEngine.GameObject Character;
    public UISpine Character_Portrait;
    public UISprite Character_Shadow;
    public UIButton CloseButton;
    public UIButton EnterButton;
    public UILabel NameLabel;
    public UnityEngine.GameObject Reward;
    public UnityEngine.GameObject ClearReward;
    public UILabel ClearReward_Description;
    public ProductSlot ClearReward_ProductSlot;
    public UnityEngine.GameObject PlayReward;
    public UILabel PlayReward_Description;
    public ProductSlot PlayReward_ProductSlot;
    public UISprite RibbonDecoration;
}
