namespace GameCommon.Data
{
    // The buff boxes of a stage's waves: CountList holds the possible numbers of boxes a wave brings, one
    // drawn per wave; each comes after a delay drawn from DelayRange (seconds, X to Y), as the monster
    // MonsterId at one of the Spawns, carrying one of the items of BuffList.
    public class BuffBox
    {
        public class Spawn
        {
            public Vector2f Position;
            public string MovePattern;
        }

        [Ref(typeof(Monster))]
        public int MonsterId;
        public int[] CountList;
        public Vector2f DelayRange;
        public Spawn[] Spawns;
        public string[] BuffList;
    }
}
