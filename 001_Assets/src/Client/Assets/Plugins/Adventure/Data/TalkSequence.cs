/*
 * Table loads on first access; a missing data file gives an empty table that is still cached, so
 * the file is not tried again until Reset. Loading skips null entries and turns a null talk list
 * into an empty one. Each talk's texts then pass through the bundled translation table, if there
 * is one. Each sequence is keyed by Id, and a later duplicate Id replaces the earlier one.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;

// A conversation that TalkBox plays: its talks one by one, shown when AppearTime happens with Parameters[0]
// (a stage, region or rank). The table is the "TalkSequence" game data, its texts translated; Reset drops it
// after a locale change.
public class TalkSequence
{
    /// <summary>
    /// None is the first member, so it is what an unset AppearTime holds.
    /// </summary>
    public enum TalkSequenceAppearTime
    {
        None,
        Tutorial,
        RegionEntrance,
        StageEntrance,
        BossAppear,
        StageClear,
        InWorldMapAfterStageClear,
        RankUp,
    }

    public enum TalkPosition
    {
        Left,
        Right,
    }

    public class Talk
    {
        public TalkPosition Position;
        public int CharacterId;
        public string CharacterName;
        public string Text;
        /// <summary>
        /// Look starts as "Idle" and Scale as 1 unless the loaded data sets them.
        /// </summary>
        public string Look = "Idle";
        public float Scale = 1f;
        public float OffsetY;
    }

    public int Id;
    public TalkSequenceAppearTime AppearTime;
    public int[] Parameters;
    public List<Talk> Talks = new List<Talk>();

    private static Dictionary<int, TalkSequence> _table;

    public static Dictionary<int, TalkSequence> Table
    {
        get { return _table ?? (_table = LoadFromResource()); }
    }

    public static void Reset()
    {
        _table = null;
    }

    private static Dictionary<int, TalkSequence> LoadFromResource()
    {
        var table = new Dictionary<int, TalkSequence>();
        var pair = ResourceManager.LoadGameDataFile("TalkSequence", true, "Data_", string.Empty, null);
        if (pair == null)
        {
            return table;
        }

        // Item1 holds the sequences, and Item2, which may be null, holds their translation table.
        var list = JsonHelper.DeserializeObjectFromData<TalkSequence[]>(pair.Item1, JsonUnityHelper.DeserializerSettings);
        var nls = pair.Item2 != null
            ? JsonHelper.DeserializeObjectFromData<TranslationTable>(pair.Item2, JsonUnityHelper.DeserializerSettings)
            : null;
        // Null entries in the array are skipped, so they never reach the table.
        foreach (var sequence in list.Where(s => s != null))
        {
            sequence.Talks = sequence.Talks ?? new List<Talk>();
            foreach (var talk in sequence.Talks)
            {
                if (nls != null && !string.IsNullOrEmpty(talk.Text))
                {
                    talk.Text = nls.Str(talk.Text);
                }
                if (nls != null && !string.IsNullOrEmpty(talk.CharacterName))
                {
                    talk.CharacterName = nls.Str(talk.CharacterName);
                }
                // Only Text, not CharacterName, goes on through GameStringTranslator, and it does
                // so after the table lookup.
                if (!string.IsNullOrEmpty(talk.Text))
                {
                    talk.Text = GameStringTranslator.Translate(talk.Text);
                }
            }
            table[sequence.Id] = sequence;
        }
        return table;
    }
}
