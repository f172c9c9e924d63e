/*
 * Extension methods on Goods and GoodsType turn a reward into display text, a package icon sprite
 * name and a package count, and can swap a character reward for its element variant.
 * ToLocaleString does most of the formatting, and ToPackageItemString hands the id-based types to
 * it while formatting currency types itself. Names come from Character.Table, Gacha.Table and
 * CharacterPickTicket.Table. Each switch sends unlisted types to an empty string, or to a count of
 * 1, so a GoodsType not listed shows nothing rather than failing.
 */
using System;
using Core.Utility;
using TemplateTable;


using Character = GameCommon.Data.Character;
using CharacterElement = GameCommon.Data.CharacterElement;
using CharacterPickTicket = GameCommon.Data.CharacterPickTicket;
using EidHelper = GameCommon.Data.EidHelper;
using Gacha = GameCommon.Data.Gacha;
using Goods = GameCommon.Data.Goods;
using GoodsType = GameCommon.Data.GoodsType;

public static class GoodsExtensions
{
    /// <summary>
    /// goods.Value is an amount for currency types but a table id for Character, Skill, Gacha,
    /// CharacterGacha and SoulStone, and ValueExtra then holds a count or a plus level. For
    /// example, Coin with Value 500 gives "500 " followed by the localized type name.
    /// </summary>
    public static string ToLocaleString(this Goods goods)
    {
        // Computed before the switch even though the Character and CharacterGacha branches never
        // use it.
        var typeName = Nls.Str(goods.Type);

        switch (goods.Type)
        {
            case GoodsType.Character:
                {
                    var c = Character.Table[goods.Value];
                    // A positive ValueExtra becomes a plus prefix, so ValueExtra 3 gives "+3 "
                    // plus the name; zero or a negative value shows the name alone.
                    return goods.ValueExtra > 0 ?
                        string.Format("+{0} {1}", goods.ValueExtra, c.Name) : string.Format("{0}", c.Name);
                }
            case GoodsType.Coin: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.Crystal: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.Generate: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.GrowthSeed: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.Medal: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.Potion: return string.Format("{0} {1}", goods.Value, typeName);
            case GoodsType.StarPiece: return string.Format("{0} {1}", goods.Value, typeName);

            // 캐릭터 스킬
            case GoodsType.Skill:
                {
                    var c = Character.Table[goods.Value];
                    return string.Format("{0}: {1}", typeName, c.Name);
                }
            case GoodsType.Gacha:
                {
                    var c = Gacha.Table[goods.Value];
                    return string.Format("{0} x{1}", c.Name, goods.ValueExtra);
                }
            case GoodsType.CharacterGacha:
                {
                    // TryGet is used here, so a missing pick ticket id returns an empty string
                    // instead of going through the table indexer used by the other branches.
                    var c = CharacterPickTicket.Table.TryGet(goods.Value);
                    if (c == null)
                        return string.Empty;
                    return c.Name;
                }
            // The ticket count comes from Value here, while Gacha and SoulStone take their count
            // from ValueExtra.
            case GoodsType.StarTicket: return string.Format("{0} x{1}", typeName, goods.Value);
            case GoodsType.SlotWarrior: return typeName;

            // 캐릭터 조각
            case GoodsType.SoulStone:
                {
                    // Value is a soul stone id, so it is mapped to a character id through
                    // EidHelper before the lookup, and the count comes from ValueExtra.
                    var c = Character.Table[EidHelper.GetCharacterIdFromSoulStoneId(goods.Value)];
                    return string.Format("{0} {1} x{2}", c.Name, typeName, goods.ValueExtra);
                }
            case GoodsType.ElementPoint:
                return string.Format("{0} x{1}", typeName, goods.Value);
            default:
                return string.Empty;
        }
    }

    public static string ToLocaleString(this GoodsType goodsType)
    {
        return Nls.Str(goodsType);
    }

    /// <summary>
    /// Types whose Value is an id get a letter prefix plus that id (Gacha with Value 12 gives
    /// "PackageItem_A12"); currency types whose Value is an amount get one fixed name each.
    /// </summary>
    public static string GetPackageItemIconName(this Goods goods)
    {
        switch (goods.Type)
        {
            // 캐릭터 뽑기권
            case GoodsType.Gacha:
                return string.Format("PackageItem_A{0}", goods.Value);
            case GoodsType.CharacterGacha:
                return string.Format("PackageItem_Z{0}", goods.Value);
            case GoodsType.Character:
                return string.Format("PackageItem_C{0}", goods.Value);

            // 스타 뽑기권
            case GoodsType.StarPiece:
                return "PackageItem_S";
            case GoodsType.Coin:
                return "PackageItem_G";
            case GoodsType.Crystal:
                return "PackageItem_R";
            case GoodsType.GrowthSeed:
                return "PackageItem_M";
            case GoodsType.StarTicket:
                return "PackageItem_J";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Agrees with ToLocaleString on where the quantity lives: Value for currencies, ValueExtra for
    /// Gacha and SoulStone, and 1 for everything else, Character included.
    /// </summary>
    public static int GetPackageItemCount(this Goods goods)
    {
        switch (goods.Type)
        {
            case GoodsType.StarPiece:
            case GoodsType.Coin:
            case GoodsType.Crystal:
            case GoodsType.GrowthSeed:
            case GoodsType.Medal:
            case GoodsType.Generate:
            case GoodsType.StarTicket:
            case GoodsType.ElementPoint:
                return goods.Value;
            case GoodsType.Gacha:
            case GoodsType.SoulStone:
                return goods.ValueExtra;
            default:
                return 1;
        }
    }

    /// <summary>
    /// For currencies the type comes before the amount ("Coin 500"), the reverse of
    /// ToLocaleString's order. SoulStone, ElementPoint and SlotWarrior fall to the default and
    /// yield an empty string.
    /// </summary>
    public static string ToPackageItemString(this Goods goods)
    {
        switch (goods.Type)
        {
            case GoodsType.Character:
            case GoodsType.Potion:
            case GoodsType.Skill:
            case GoodsType.Gacha:
            case GoodsType.CharacterGacha:
                return goods.ToLocaleString();
            case GoodsType.StarPiece:
            case GoodsType.Coin:
            case GoodsType.Crystal:
            case GoodsType.GrowthSeed:
            case GoodsType.Generate:
            case GoodsType.Medal:
            case GoodsType.StarTicket:
                return string.Format("{0} {1}", goods.Type.ToLocaleString(), goods.Value);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the input unchanged unless it is a Character reward whose table entry exists and has
    /// a converted variant for element; only then does it build a new Character goods with the
    /// converted id, keeping ValueExtra as a short.
    /// </summary>
    public static Goods ConvertElementOrNot(this Goods goods, CharacterElement element)
    {
        if (goods.Type != GoodsType.Character)
        {
            return goods;
        }

        var character = Character.Table[goods.Value];
        if (character == null)
        {
            return goods;
        }

        var convertedCharacter = character.GetElementConvertedCharacter(element);
        if (convertedCharacter == null)
        {
            return goods;
        }

        return Goods.Character(convertedCharacter.Id, (short)goods.ValueExtra);
    }
}
