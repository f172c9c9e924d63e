// Chat model: channel names (normal channels per locale and number, one channel per guild, private
// channels by number), the chat message a channel carries (sent as JSON) and the tips shown in chat.
using System;
using System.Globalization;
using Core.Utility;
using GameCommon.Data;

namespace GameCommon.Model
{
    public static class ChatExtensions
    {
        private const string NormalPrefix = "normal.";
        private const string GuildPrefix = "guild.";
        private const string PrivatePrefix = "private.";

        public static string GetNormalChannelName(this long channel, LocaleCode locale)
        {
            return NormalPrefix + locale + "." + channel.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetGuildChannelName(this long guildId)
        {
            return GuildPrefix + guildId.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetPrivateChannelName(this long channel)
        {
            return PrivatePrefix + channel.ToString(CultureInfo.InvariantCulture);
        }

        public static bool IsNormalChannel(this string channelName)
        {
            return channelName != null && channelName.StartsWith(NormalPrefix, StringComparison.Ordinal);
        }

        public static bool IsGuildChannel(this string channelName)
        {
            return channelName != null && channelName.StartsWith(GuildPrefix, StringComparison.Ordinal);
        }

        public static bool IsPrivateChannel(this string channelName)
        {
            return channelName != null && channelName.StartsWith(PrivatePrefix, StringComparison.Ordinal);
        }

        // The number at the end of a channel name: the channel number, guild id or private channel id.
        public static long GetChannelNumber(this string channelName)
        {
            if (string.IsNullOrEmpty(channelName))
                return 0;
            long number;
            var text = channelName.Substring(channelName.LastIndexOf('.') + 1);
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : 0;
        }
    }

    public class ChatMessageInfo
    {
        public enum GoodsAcquiredType
        {
            Unknown = 0,
            Evolution = 1,
            Gacha = 2,
            StageDrop = 3,
            GachaSpecialBox = 4,
            CashSpecialBox = 5,
        }

        public ChatMessageType Type;
        public int Uid;
        public string Name;
        public string Message;
        public Goods Goods;
        public GoodsAcquiredType GoodsAcquiredSource;
        // The stage of a stage drop, or the gacha of a special box.
        public int StageId;

        public bool IsCharacterAcquiredMessage()
        {
            return Type == ChatMessageType.Notice && Goods.Type == GoodsType.Character;
        }
    }

    // A tip shown in chat now and then to users whose rank is in [MinRank, MaxRank] (MaxRank 0: no limit).
    public class ChatTipDescriptor
    {
        public string Value;
        public float Probability;
        public int MinRank;
        public int MaxRank;

        public bool CanShow(int rank)
        {
            return rank >= MinRank && (MaxRank <= 0 || rank <= MaxRank);
        }
    }
}
