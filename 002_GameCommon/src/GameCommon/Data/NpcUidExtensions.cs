namespace GameCommon.Data
{
    // Npc.IsNpcUid and Npc.IsNotNpcUid as calls on the uid.
    public static class NpcUidExtensions
    {
        public static bool IsNpcUid(this int uid)
        {
            return Npc.IsNpcUid(uid);
        }

        public static bool IsNotNpcUid(this int uid)
        {
            return Npc.IsNotNpcUid(uid);
        }
    }
}
