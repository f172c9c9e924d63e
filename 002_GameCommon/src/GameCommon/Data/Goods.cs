/*
 * A small value type naming one thing a user can get or pay: its kind, an id or amount, and an
 * extra number. Factory methods fill the three fields for each kind, and equality and hashing
 * compare all three. ToString and Parse turn it into and out of colon-separated text.
 * ShouldUseGainPost sorts kinds into those given directly and those sent to the post box.
 */
using System;
using ProtoBuf;

namespace GameCommon.Data
{
    // What a reward, price or post carries: a kind, an id or amount (Value) and an extra number
    // (power level of a character, count of soul stones or gacha pulls, ...).
    [ProtoContract]
    public struct Goods : IEquatable<Goods>
    {
        /// <summary>
        /// The ProtoMember numbers are the wire tags of serialized goods; renumbering them would
        /// make stored or sent data read into the wrong fields.
        /// </summary>
        [ProtoMember(1)] public GoodsType Type;
        [ProtoMember(2)] public int Value;
        [ProtoMember(3)] public int ValueExtra;

        /// <summary>
        /// Empty is the default struct, so comparing a result with Empty through == tests all three
        /// fields against their defaults.
        /// </summary>
        public static readonly Goods Empty = default(Goods);

        public Goods(GoodsType type, int value, int valueExtra = 0)
        {
            Type = type;
            Value = value;
            ValueExtra = valueExtra;
        }

        /// <summary>
        /// The power level is a short and is widened into ValueExtra. Soul stones and gacha put
        /// their count there, while amount kinds keep the amount in Value and leave ValueExtra at
        /// 0.
        /// </summary>
        public static Goods Character(int characterId, short powerLevel = 0) { return new Goods(GoodsType.Character, characterId, powerLevel); }
        public static Goods SoulStone(int soulStoneId, int count) { return new Goods(GoodsType.SoulStone, soulStoneId, count); }
        public static Goods RewardBag(int rewardBagId) { return new Goods(GoodsType.RewardBag, rewardBagId); }
        public static Goods Stamina(int amount) { return new Goods(GoodsType.Stamina, amount); }
        public static Goods RaidStamina(int amount) { return new Goods(GoodsType.RaidStamina, amount); }
        public static Goods Gold(int amount) { return new Goods(GoodsType.Gold, amount); }
        public static Goods Ruby(int amount) { return new Goods(GoodsType.Ruby, amount); }
        public static Goods Fame(int amount) { return new Goods(GoodsType.Fame, amount); }
        public static Goods Medal(int amount) { return new Goods(GoodsType.Medal, amount); }
        public static Goods JackpotKey(int amount) { return new Goods(GoodsType.JackpotKey, amount); }
        public static Goods ShopProduct(int productId, int extraValue = 0) { return new Goods(GoodsType.ShopProduct, productId, extraValue); }
        public static Goods Gacha(int gachaId, int count = 1) { return new Goods(GoodsType.Gacha, gachaId, count); }
        public static Goods CharacterPickTicket(int ticketId) { return new Goods(GoodsType.CharacterPickTicket, ticketId); }
        public static Goods QuickPlayTicket(int count) { return new Goods(GoodsType.QuickPlayTicket, count); }
        public static Goods NameTicket(int count = 1) { return new Goods(GoodsType.NameTicket, count); }

        // Goods that a user context cannot take at once go to the post box.
        public bool ShouldUseGainPost()
        {
            // The listed kinds return false. Every other kind, such as reward bags, gacha pulls,
            // name tickets and character pick tickets, falls to default and returns true.
            switch (Type)
            {
                case GoodsType.Character:
                case GoodsType.SoulStone:
                case GoodsType.Stamina:
                case GoodsType.RaidStamina:
                case GoodsType.Gold:
                case GoodsType.Ruby:
                case GoodsType.Fame:
                case GoodsType.Medal:
                case GoodsType.JackpotKey:
                case GoodsType.QuickPlayTicket:
                case GoodsType.ShopProduct:
                    return false;
                default:
                    return true;
            }
        }

        public bool Equals(Goods other)
        {
            return Type == other.Type && Value == other.Value && ValueExtra == other.ValueExtra;
        }

        public override bool Equals(object obj)
        {
            return obj is Goods && Equals((Goods)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields that Equals compares, so equal goods always share a
            // hash code.
            return ((int)Type * 397 ^ Value) * 397 ^ ValueExtra;
        }

        public static bool operator ==(Goods a, Goods b) { return a.Equals(b); }
        public static bool operator !=(Goods a, Goods b) { return !a.Equals(b); }

        // "Type:Value:ValueExtra", read back by Parse.
        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}", Type, Value, ValueExtra);
        }

        /// <summary>
        /// Example: "Gold:100" gives Gold, 100, 0, and "Gold:100:5" sets ValueExtra to 5. "Gold" or
        /// four parts throw FormatException, an unknown kind name makes Enum.Parse throw
        /// ArgumentException, and a non-numeric number makes int.Parse throw.
        /// </summary>
        public static Goods Parse(string text)
        {
            var parts = text.Split(':');
            if (parts.Length < 2 || parts.Length > 3)
                throw new FormatException("Goods expected as Type:Value[:ValueExtra] but " + text);
            return new Goods((GoodsType)Enum.Parse(typeof(GoodsType), parts[0]),
                int.Parse(parts[1]), parts.Length > 2 ? int.Parse(parts[2]) : 0);
        }
    }
}
