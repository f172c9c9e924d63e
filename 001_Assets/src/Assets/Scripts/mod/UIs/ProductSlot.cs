/*
 * Displays one reward or shop good as an icon with an optional count. By the good's type it shows
 * a plain sprite, a character slot or a soul stone slot. The two slot components are built lazily
 * from prefabs the first time they are touched. Assigning Goods clears both slots of any previous
 * good, then redraws them for the new one through ApplyGoods; assigning null only blanks the count
 * text.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GameCommon.Data;
using UnityEngine;

public class ProductSlot : MonoBehaviour
{
    public PrefabInstance CharacterSlotPrefab;
    public PrefabInstance SoulStoneSlotPrefab;
    public UISprite IconImage;
    public UISprite IconFrame;
    public UILabel CountLabel;

    private CharacterSlot _characterSlot;
    private SoulStoneSlot _soulStoneSlot;
    private Goods? _goods;

    /// <summary>
    /// Created from CharacterSlotPrefab on first access and cached, so later reads return the same
    /// component.
    /// </summary>
    public CharacterSlot CharacterSlot
    {
        get { return _characterSlot ?? (_characterSlot = CharacterSlotPrefab.GetInstance().GetComponent<CharacterSlot>()); }
    }

    /// <summary>
    /// Built and cached the same way as CharacterSlot, from SoulStoneSlotPrefab.
    /// </summary>
    public SoulStoneSlot SoulStoneSlot
    {
        get { return _soulStoneSlot ?? (_soulStoneSlot = SoulStoneSlotPrefab.GetInstance().GetComponent<SoulStoneSlot>()); }
    }

    public Goods? Goods
    {
        get { return _goods; }
        set
        {
            // Clearing happens only when a previous good was set. The first assignment does not
            // clear here, but ApplyGoods still touches both slots and so builds them.
            if (_goods != null)
            {
                CharacterSlot.Clear();
                SoulStoneSlot.Clear();
            }
            
            _goods = value;

            if (_goods != null)
            {
                var goods = _goods.Value;
                ApplyGoods(goods);
            }
            else
            {
                // Only the count text is blanked; the icon and slot objects keep whatever
                // visibility the previous good left them.
                CountLabel.text = string.Empty;
            }
        }
    }


    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    private void ApplyGoods(Goods g)
    {
        // All three visual holders are hidden first, so each case only enables the one it uses.
        IconImage.gameObject.SetActive(false);
        CharacterSlot.gameObject.SetActive(false);
        SoulStoneSlot.gameObject.SetActive(false);
        
        switch (g.Type)
        {
            // Value is the character id and ValueExtra the power level, narrowed to short; the
            // count label is hidden.
            case GoodsType.Character:
                CharacterSlot.gameObject.SetActive(true);
                CharacterSlot.CharacterId = g.Value;
                CharacterSlot.PowerLevel = (short)g.ValueExtra;
                CountLabel.gameObject.SetActive(false);
                break;
            // CharacterExp has no display here and throws, as does any type not listed in this
            // switch.
            case GoodsType.CharacterExp:
                throw new ArgumentOutOfRangeException();
            // For soul stones, Value is the stone id and ValueExtra the amount. The slot's own
            // count labels are hidden and this slot's CountLabel shows the amount instead.
            case GoodsType.SoulStone:
                SoulStoneSlot.gameObject.SetActive(true);
                SoulStoneSlot.SoulStoneId = g.Value;
                SoulStoneSlot.CountLabel.gameObject.SetActive(false);
                SoulStoneSlot.CountMaxLabel.gameObject.SetActive(false);
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0}", g.ValueExtra);
                break;
            case GoodsType.Gold:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_Gold";
                CountLabel.gameObject.SetActive(true);
                // "#,###0" groups thousands with the current culture's separator and always prints
                // at least one digit: 1234567 becomes "1,234,567" and 0 becomes "0". The other
                // count-showing types below use the same format.
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.Mileage:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_Fame";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.Stamina:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_Stamina";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.Ruby:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_Ruby";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.Medal:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_Medal";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            // Box, Post, Gacha, NameOrder and character-pick icons show no count. Box and Gacha
            // build the sprite name from Value, so a Box with Value 3 uses "RewardBag_3".
            case GoodsType.Box:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = string.Format("RewardBag_{0}", g.Value);
                CountLabel.gameObject.SetActive(false);
                break;
            case GoodsType.Post:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "FriendPlaza_Icon_Post";
                CountLabel.gameObject.SetActive(false);
                break;
            case GoodsType.Gacha:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardGacha_" + g.Value;
                CountLabel.gameObject.SetActive(false);
                break;
            case GoodsType.CharacterPickTicket:
                // If the ticket id is not in the table nothing is enabled. All three holders stay
                // hidden and CountLabel keeps its earlier state.
                var ticket = CharacterPickTicket.Table.TryGet(g.Value);
                if (ticket != null)
                {
                    IconImage.gameObject.SetActive(true);
                    // The sprite is chosen by the ticket's IconType, not by the ticket id itself.
                    IconImage.spriteName = string.Format("RewardCharacterPick_Type{0}", ticket.IconType);
                    CountLabel.gameObject.SetActive(false);
                }
                break;
            case GoodsType.EventRaidStamina:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_RaidStamina";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.JackpotKey:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_JackpotKey";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            case GoodsType.NameOrder:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_NameTicket";
                CountLabel.gameObject.SetActive(false);
                break;
            case GoodsType.QuickPlayTicket:
                IconImage.gameObject.SetActive(true);
                IconImage.spriteName = "RewardItem_QucikPlayTicket";
                CountLabel.gameObject.SetActive(true);
                CountLabel.text = string.Format("{0:#,###0}", g.Value);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
