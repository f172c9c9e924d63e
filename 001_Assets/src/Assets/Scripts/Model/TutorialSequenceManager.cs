/*
 * Picks the tutorial sequence a player should see next and prepares the main and game contexts for
 * it. Each sequence is tied to a stage id in TutorialStages. GetNextTutorialSequenceId compares
 * the user's MaxStage and UserTutorial flags against those ids. InitTutorial stores the result in
 * G.MainContext, and InitTutorialMain calls it and then sets the stage the main scene returns to.
 * InitTutorialGame instead sets the game context's sequence from the current stage id. The two
 * Test methods force a given sequence, and InitTutorialMainTest rewrites the user's flags, items,
 * teams, rank and MaxStage to match.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Model;

public static class TutorialSequenceManager
{
    /// <summary>
    /// Every method here logs under the "Tutorial" logger name.
    /// </summary>
    private static readonly ILog _logger = LogManager.GetLogger("Tutorial");

    /// <summary>
    /// GetNextTutorialSequenceId reads each value as the MaxStage that triggers that sequence.
    /// InitTutorialMain and InitTutorialMainTest look the value up in Stage.Table to find the
    /// following stage. Start maps to 0, so it matches a user whose MaxStage is still 0. AutoPlay
    /// is never checked by GetNextTutorialSequenceId; only the game-scene methods use it.
    /// </summary>
    public static readonly Dictionary<TutorialSequenceId, int> TutorialStages = new Dictionary<TutorialSequenceId, int>
        {
            {TutorialSequenceId.None, 0},
            {TutorialSequenceId.Start, 0},
            {TutorialSequenceId.Team, EidTable.Stage.FirstStage}, // デフォルトフォーメーションでの探索開始からチュートリアルスタート（Stage.FirstStage()とする）
            {TutorialSequenceId.Evolve, 200102},
            {TutorialSequenceId.RubyGacha, 200103}, // 進化ステージクリア後のポップアップで進行
            {TutorialSequenceId.RegionBoss, 200104}, // ルビーガチャステージクリア後のポップアップで進行
            {TutorialSequenceId.AddGroup, 200105}, // 地域ボスステージクリア後のポップアップで進行
            {TutorialSequenceId.Guild, 200201},
            {TutorialSequenceId.RaiseAndSell, 200203}, // 稼ぎステージをクリアしたときのポップアップで進行
            {TutorialSequenceId.Tank, 200207},
            {TutorialSequenceId.SpecialStage, 200307}, // 職場ボスをクリアしたポップアップで進行
            {TutorialSequenceId.FriendRaid, 200401}, // 4-1クリア後のポップアップで進行
            {TutorialSequenceId.Transcend, 200405}, // 4-5クリア後のポップアップで進行
            {TutorialSequenceId.SoulStone, 200501}, // 5-1クリア後のポップアップで進行
            {TutorialSequenceId.Horde, 200507},
            {TutorialSequenceId.Awaken, 200607},
            {TutorialSequenceId.SuperiorStage, 200707},
            {TutorialSequenceId.Endless, 200708},
            {TutorialSequenceId.EventStage, 201007}, // 期間限定ステージオープンタイミングを知らせるポップアップで進行
            {TutorialSequenceId.AutoPlay, 200101}, // 通しチュートリアル用カスタムステージ
        };

    public static void InitTutorial()
    {
        // When tutorials are disabled, the main context keeps whatever sequence it already holds.
        if (!GameRule.Data.EnableTutorial)
        {
            return;
        }
        // With no G.Uc there is no user record to read, so the intro sequence is chosen without
        // consulting the stage table.
        if (G.Uc == null)
        {
            G.MainContext.TutorialSequenceId = TutorialSequenceId.IntroGame;
            _logger.Info("InitTutorial Set TutorialSequenceId.IntroGame");
            return;
        }
        G.MainContext.TutorialSequenceId = GetNextTutorialSequenceId(G.Uc.User.MaxStage, G.Uc.User.Tutorial);
        _logger.InfoFormat("InitTutorial User={0} SequenceId={1}", G.Uc.User.Tutorial, G.MainContext.TutorialSequenceId);
    }

    /// <summary>
    /// Returns the first sequence, in a fixed priority order, whose stage condition holds and whose
    /// UserTutorial flag is unset, or None if there is none. Sequences up to SpecialStage, and
    /// Horde, need MaxStage to equal their stage exactly. FriendRaid, Transcend, SoulStone, Awaken,
    /// SuperiorStage, Endless and EventStage fire at or past their stage, so a sequence that was
    /// passed by still comes up later. Example: MaxStage 200405 with no flags and friend raids
    /// enabled yields FriendRaid, because 200405 &gt;= 200401, unless it equals
    /// EidTable.Stage.FirstStage; once FriendRaid is flagged, the same call yields Transcend.
    /// </summary>
    public static TutorialSequenceId GetNextTutorialSequenceId(int maxStage, UserTutorial userTutorial)
    {
        if (!GameRule.Data.EnableTutorial)
        {
            return TutorialSequenceId.None;
        }

        TutorialSequenceId retValue;
        // Flags are tested as bits: a zero result for a sequence's bit means that sequence is not
        // yet marked as done.
        if (maxStage == TutorialStages[TutorialSequenceId.Start] && 0 == (userTutorial & UserTutorial.Start))
        {
            retValue = TutorialSequenceId.Start;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.Team] && 0 == (userTutorial & UserTutorial.Team))
        {
            retValue = TutorialSequenceId.Team;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.Evolve] && 0 == (userTutorial & UserTutorial.Evolve))
        {
            retValue = TutorialSequenceId.Evolve;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.RubyGacha] && 0 == (userTutorial & UserTutorial.RubyGacha))
        {
            retValue = TutorialSequenceId.RubyGacha;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.RegionBoss] && 0 == (userTutorial & UserTutorial.RegionBoss))
        {
            retValue = TutorialSequenceId.RegionBoss;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.AddGroup] && 0 == (userTutorial & UserTutorial.AddGroup))
        {
            retValue = TutorialSequenceId.AddGroup;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.Guild] && 0 == (userTutorial & UserTutorial.Guild))
        {
            retValue = TutorialSequenceId.Guild;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.RaiseAndSell] && 0 == (userTutorial & UserTutorial.RaiseAndSell))
        {
            retValue = TutorialSequenceId.RaiseAndSell;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.Tank] && 0 == (userTutorial & UserTutorial.Tank))
        {
            retValue = TutorialSequenceId.Tank;
        }
        else if (maxStage == TutorialStages[TutorialSequenceId.SpecialStage] && 0 == (userTutorial & UserTutorial.SpecialStage))
        {
            retValue = TutorialSequenceId.SpecialStage;
        }
        else if (GameRule.Data.EnableFriendRaid && maxStage >= TutorialStages[TutorialSequenceId.FriendRaid] && 0 == (userTutorial & UserTutorial.FriendRaid))
        {
            retValue = TutorialSequenceId.FriendRaid;
        }
        else if (maxStage >= TutorialStages[TutorialSequenceId.Transcend] && 0 == (userTutorial & UserTutorial.Transcend))
        {
            retValue = TutorialSequenceId.Transcend;
        }
        else if (maxStage >= TutorialStages[TutorialSequenceId.SoulStone] && 0 == (userTutorial & UserTutorial.SoulStone))
        {
            retValue = TutorialSequenceId.SoulStone;
        }
        else if (GameRule.Data.EnableHorde && maxStage == TutorialStages[TutorialSequenceId.Horde] && 0 == (userTutorial & UserTutorial.Horde))
        {
            retValue = TutorialSequenceId.Horde;
        }
        else if (maxStage >= TutorialStages[TutorialSequenceId.Awaken] && 0 == (userTutorial & UserTutorial.Awaken))
        {
            retValue = TutorialSequenceId.Awaken;
        }
        else if (maxStage >= TutorialStages[TutorialSequenceId.SuperiorStage] && 0 == (userTutorial & UserTutorial.SuperiorStage))
        {
            retValue = TutorialSequenceId.SuperiorStage;
        }
        else if (GameRule.Data.EnableEndless && maxStage >= TutorialStages[TutorialSequenceId.SuperiorStage] && (UserTutorial.None != (userTutorial & UserTutorial.SuperiorStage) && UserTutorial.None == (userTutorial & UserTutorial.Endless)))
        {
            retValue = TutorialSequenceId.Endless;
        }
        else if (maxStage >= TutorialStages[TutorialSequenceId.EventStage] && 0 == (userTutorial & UserTutorial.EventStage))
        {
            retValue = TutorialSequenceId.EventStage;
        }
        else
        {
            // Nothing pending, or every matching flag already set.
            retValue = TutorialSequenceId.None;
        }

        return retValue;
    }

    /// <summary>
    /// ゲームシーンチュートリアル初期化処理
    /// </summary>
    public static void InitTutorialGame(TutorialTutor_Game tutorialTutorGame)
    {
        if (!GameRule.Data.EnableTutorial)
        {
            return;
        }
        // Without G.Uc, the tutor is prepared for the intro before the game context is switched to
        // IntroGame.
        if (G.Uc == null)
        {
            tutorialTutorGame.PrepareIntro();
            G.GameContext.TutorialSequenceId = TutorialSequenceId.IntroGame;
            _logger.Info("InitTutorial Set TutorialSequenceId.IntroGame");
            return;
        }
        var userTutorial = G.Uc.User.Tutorial;
        // AutoPlay runs only when the current game stage is exactly the AutoPlay stage and its
        // flag is unset; every other case clears the game sequence to None.
        if (G.GameContext.StageId == TutorialStages[TutorialSequenceId.AutoPlay] && UserTutorial.None == (userTutorial & UserTutorial.AutoPlay))
        {
            G.GameContext.TutorialSequenceId = TutorialSequenceId.AutoPlay;
        }
        else
        {
            G.GameContext.TutorialSequenceId = TutorialSequenceId.None;
        }
        _logger.InfoFormat("InitTutorialGame User={0} SequenceId={1}", G.Uc.User.Tutorial, G.MainContext.TutorialSequenceId);
    }

    /// <summary>
    /// Only IntroGame and AutoPlay change anything. Any other id is logged and leaves the game
    /// context as it was.
    /// </summary>
    public static void InitTutorialGameTest(TutorialTutor_Game tutorialTutorGame, TutorialSequenceId testSequenceId)
    {
        _logger.InfoFormat("InitTutorialGameTest SequenceId={0}", testSequenceId);

        switch (testSequenceId)
        {
            case TutorialSequenceId.IntroGame:
                tutorialTutorGame.PrepareIntro();
                G.GameContext.TutorialSequenceId = testSequenceId;
                break;
            case TutorialSequenceId.AutoPlay:
                // Moves the game context onto the AutoPlay stage, the same id InitTutorialGame
                // requires before it chooses AutoPlay.
                G.GameContext.StageId = TutorialStages[testSequenceId];
                G.GameContext.TutorialSequenceId = testSequenceId;
                break;
        }
    }

    /// <summary>
    /// マインシーンへの遷移前チュートリアル初期化
    /// </summary>
    public static void InitTutorialMain()
    {
        if (!GameRule.Data.EnableTutorial)
        {
            return;
        }
        // InitTutorial chooses the sequence first; the switch below then decides where the main
        // scene returns to.
        InitTutorial();
        switch (G.MainContext.TutorialSequenceId)
        {
            // Evolve and RubyGacha use fixed stage ids, which equal the RubyGacha and RegionBoss
            // entries of TutorialStages.
            case TutorialSequenceId.Evolve:
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                G.MainContext.StageId = 200103;
                break;
            case TutorialSequenceId.RubyGacha:
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                G.MainContext.StageId = 200104;
                break;
            // These cases, like any sequence not listed in this switch, leave ReturnMode and
            // StageId unchanged.
            case TutorialSequenceId.Start:
            case TutorialSequenceId.Awaken:
            case TutorialSequenceId.Endless:
                break;
            case TutorialSequenceId.RegionBoss:
            case TutorialSequenceId.AddGroup:
            case TutorialSequenceId.RaiseAndSell:
            case TutorialSequenceId.Tank:
            case TutorialSequenceId.Horde:
            case TutorialSequenceId.SpecialStage:
            case TutorialSequenceId.FriendRaid:
            case TutorialSequenceId.Guild:
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                // The return target is the stage after the sequence's own stage. For example,
                // Guild looks up 200201 in Stage.Table and uses that stage's NextStage.Id.
                var stage = Stage.Table[TutorialStages[G.MainContext.TutorialSequenceId]];
                G.MainContext.StageId = stage.NextStage.Id;
                break;
        }
        // G.Uc can be null here, in the intro case, so the flags are logged as null rather than
        // dereferenced.
        _logger.InfoFormat("InitTutorialMain User={0} SequenceId={1}", G.Uc != null ? (object)G.Uc.User.Tutorial : null, G.MainContext.TutorialSequenceId);
    }

    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    public static void InitTutorialMainTest(TutorialSequenceId testSequenceId)
    {
        _logger.InfoFormat("InitTutorialMainTest SequenceId={0}", testSequenceId);

        // Puts the user back to a blank state: tutorial flags cleared and items removed; the loop
        // below then empties each team's members.
        G.MainContext.TutorialSequenceId = testSequenceId;
        G.Uc.User.Tutorial = (UserTutorial)0;
        G.Uc.Items.Clear();

        // ToList snapshots the entries, so each team can be replaced in the dictionary while
        // looping.
        foreach (var p in G.Uc.Teams.ToList())
        {
            G.Uc.Teams[p.Key] = p.Value.SetMembers(new int[4]);
        }

        // Grants the first initial character and puts its item key into slot 0 of team 1.
        var item = G.Uc.GainItem(GameRule.Data.CharacterInitials[0][0], 1, 0);
        G.Uc.Teams[1] = G.Uc.Teams[1].MembersSet(0, item.Key);
        // testSequenceId must be a key of TutorialStages, or the indexer throws before any stage
        // setup.
        G.Uc.User.MaxStage = TutorialStages[testSequenceId];

        // FriendRaid and SoulStone are marked done unless they are the one under test. Their
        // at-or-past checks would otherwise take priority over later sequences in
        // GetNextTutorialSequenceId.
        if (testSequenceId != TutorialSequenceId.FriendRaid)
        {
            G.Uc.User.Tutorial |= UserTutorial.FriendRaid;
        }
        if (testSequenceId != TutorialSequenceId.SoulStone)
        {
            G.Uc.User.Tutorial |= UserTutorial.SoulStone;
        }

        // Sets rank and starting content per sequence. Where the second switch also handles a
        // sequence, its values for rank and MaxStage replace these.
        switch (testSequenceId)
        {
            case TutorialSequenceId.Start:
                G.Uc.User.Rank = 1;
                break;
            case TutorialSequenceId.Team: // デフォルトフォーメーションでの探索開始からチュートリアルスタート
                G.Uc.User.Rank = 1;
                // Team grants the reward for element index 0 at that character's max level.
                var elementIndex = 0;
                var charaId = GameRule.Data.TutorialStage1Rewards[elementIndex][0];
                G.Uc.GainItem(charaId, (short)Character.Table[charaId].MaxLevel, 0);
                break;
            case TutorialSequenceId.Evolve:
                G.Uc.User.Rank = 1;
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                G.MainContext.StageId = 200103;
                G.MainContext.TeamId = 1;
                // Evolve picks the reward row by the element of the first character given, so the
                // extra character matches the earlier choice.
                elementIndex = (int)G.Uc.GetFirstGivenCharacterElement();
                charaId = GameRule.Data.TutorialStage1Rewards[elementIndex][0];
                G.Uc.GainItem(charaId, (short)Character.Table[charaId].MaxLevel, 0);
                break;
            case TutorialSequenceId.RubyGacha:
                G.Uc.User.Rank = 1;
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                G.MainContext.StageId = 200104;
                break;
            case TutorialSequenceId.Guild:
                G.Uc.User.Rank = 5;
                G.Uc.User.Tutorial |= ~UserTutorial.Guild;
                break;
            case TutorialSequenceId.Awaken:
                G.Uc.User.Rank = 7;
                break;
            case TutorialSequenceId.Endless:
                G.Uc.User.Rank = 8;
                G.Uc.User.Tutorial |= ~UserTutorial.Endless;
                break;
            case TutorialSequenceId.SoulStone:
                G.Uc.User.Tutorial |= ~UserTutorial.SoulStone;
                break;
            case TutorialSequenceId.Transcend:
                G.Uc.User.Tutorial |= ~UserTutorial.Transcend;
                break;
        }

        // Sequences tied to a later stage take MaxStage, Rank and the return stage from
        // Stage.Table. Example: Awaken first gets rank 7, then stage 200607's RequiredRank.
        switch (testSequenceId)
        {
            case TutorialSequenceId.Start:
            case TutorialSequenceId.Team:
            case TutorialSequenceId.Evolve:
            case TutorialSequenceId.RubyGacha:
                break;
            case TutorialSequenceId.Endless:
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                // Endless puts the user on SuperiorStage's stage, the same stage
                // GetNextTutorialSequenceId checks for Endless.
                var stage = Stage.Table[TutorialStages[TutorialSequenceId.SuperiorStage]];
                G.Uc.User.MaxStage = stage.Id;
                G.Uc.User.Rank = (short)stage.RequiredRank;
                G.MainContext.StageId = stage.NextStage.Id;
                break;
            case TutorialSequenceId.RegionBoss:
            case TutorialSequenceId.AddGroup:
            case TutorialSequenceId.RaiseAndSell:
            case TutorialSequenceId.Tank:
            case TutorialSequenceId.Horde:
            case TutorialSequenceId.SpecialStage:
            case TutorialSequenceId.FriendRaid:
            case TutorialSequenceId.SoulStone:
            case TutorialSequenceId.Transcend:
            case TutorialSequenceId.Awaken:
            case TutorialSequenceId.SuperiorStage:
            case TutorialSequenceId.EventStage:
            case TutorialSequenceId.Guild:
                G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
                stage = Stage.Table[TutorialStages[G.MainContext.TutorialSequenceId]];
                G.Uc.User.MaxStage = stage.Id;
                G.Uc.User.Rank = (short)stage.RequiredRank;
                G.MainContext.StageId = stage.NextStage.Id;
                break;
            // None and AutoPlay reach this branch; they are in TutorialStages but have no
            // main-scene setup here.
            default:
                _logger.ErrorFormat("InitTutorialMainTest got wrong sequenceId={0}", testSequenceId);
                break;
        }
    }
}
