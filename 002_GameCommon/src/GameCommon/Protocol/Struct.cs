/*
 * Plain value pairs: a character id with a count, and goods with a probability.
 */
using ProtoBuf;

namespace GameCommon.Data
{
    // 캐릭터와 그 갯수
    public struct CharacterAndCount
    {
        [Ref(typeof(Character), false)]
        public int Id;
        public int Count;
    }

    public struct RewardItem
    {
        public Goods Goods;
        public float Probability;
    }
}
