/*
 * Runs the end-of-game sequences for a GameScene: normal win, defeat with an optional continue,
 * horde, friend raid and endless finishes. Each public coroutine follows much the same path: it
 * records frame-rate timings, shuts down menus and party movement, plays a short slow-motion
 * pause, waits for boss looting to end and gathers loot, then awaits FinishGame with the result.
 * It then shows the result and reward dialogs one after another, waiting on each handle's
 * WaitForHide, and finally LeaveScene loads the next level chosen from G.GameContext. State is
 * shared through the G globals and through Time.timeScale, which several steps change and then set
 * back.
 */
using System.Collections;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public static class GameSceneExtension_Finish
{
    /// <summary>
    /// Win sequence for ordinary and event stages; it ends by leaving the scene, so callers never
    /// see control return to a live game.
    /// </summary>
    public static IEnumerator ProcessWin(this GameScene gameScene)
    {
        // Runs before any time-scale change, so the Fps component is read while the game is still
        // at normal speed.
        ReportStats(gameScene);
        gameScene.EnableMenuButtons(false);

        gameScene.Controller.Party.StopMove();

        // WaitForSeconds counts scaled time, so at a scale of 0.3 the 0.9-second wait lasts about
        // 0.9 / 0.3 = 3 real seconds before normal speed returns.
        Time.timeScale = 0.3f;
        yield return new WaitForSeconds(0.9f);
        Time.timeScale = 1f;

        // Polls once per frame until boss looting finishes, so GatherAllLootItem below sees every
        // drop.
        while (gameScene.Controller.IsBossLooting())
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        ItemDropProcedure.GatherAllLootItem(gameScene.Controller);
        AudioController.Play("Success");

        // Started without yielding, so the ten bursts (0.3 s apart, about 3 s in total) keep going
        // during the 2-second wait and the steps after it.
        gameScene.StartCoroutine(ProcessFireWork(gameScene));

        yield return new WaitForSeconds(2f);

        // All KeyItemDrop must be collected
        var keys = SpawnPoolUtil.GetActiveObjects<KeyItemDrop>("InGameObject").ToArray();
        // The active key drops are captured once into an array, and the loop waits until each of
        // those objects is deactivated; an empty array ends the wait at once, and drops spawned
        // after the capture are not watched.
        while (keys.Any(k => k.gameObject.activeSelf))
        {
            yield return null;
        }

        // Input stays blocked for the rest of the sequence; only ProcessContinueGame unblocks it,
        // and that runs on defeat.
        gameScene.Controller.Party.SetBlockInput(true);

        // A win on the stage right after the player's highest stage resets that stage's fail
        // counter, which ProcessDefeat increments on a loss.
        if (IsStageNextToMaxStage(G.GameContext.StageId))
        {
            G.NudgeManager.Parameter.ResetNextMaxStageFailCount();
        }

        // Rewards and RewardMores are read for the dialog only after FinishGame has completed.
        yield return gameScene.StartCoroutine(gameScene.FinishGame(GameCommon.Message.GameResult.Win));

        gameScene.EnableSkillButtons(false);

        // The stage-clear talk plays only outside dev test mode and only when the stage had not
        // been cleared before.
        if (G.GameContext.DevTestMode == null && !G.GameContext.StageCleared)
        {
            yield return
                gameScene.StartCoroutine(TalkBox.ProcessTalkBox(gameScene,
                        TalkSequence.TalkSequenceAppearTime.StageClear,
                        G.GameContext.StageId));
        }

        // The win reward dialog carries the RewardAdditional shop product, where the defeat path
        // passes 0.
        UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameSelectRewardDialog>(new GameSelectRewardDialog.Argument
        {
            Rewards = gameScene.Rewards,
            RewardMores = gameScene.RewardMores,
            BuyMoreProductId = EidTable.ShopProduct.RewardAdditional,
            Result = GameCommon.Message.GameResult.Win
        }, UiManager.ShowModalOption.None);
        yield return gameScene.StartCoroutine(dlg.WaitForHide());

        // For non-event stages this finishes immediately, because ProcessResultDialog yields
        // nothing in that case.
        yield return gameScene.StartCoroutine(ProcessResultDialog(gameScene));

        // Clears the defeat flag and the per-stage defeat count that ProcessDefeat sets and
        // increments.
        G.MainContext.LastGameDefeatedAndNeedToShowMessage = false;
        G.MainContext.ResetStageDefeatCount(G.GameContext.StageId);

        G.NudgeManager.Parameter.SetLastWinStage(G.GameContext.StageId);

        // Loads a new level, so every step that must run in this scene has to come before this
        // call.
        LeaveScene();
    }

    /// <summary>
    /// Shows the score dialog only for event stages and updates the stored best score for the
    /// stage's parent region.
    /// </summary>
    private static IEnumerator ProcessResultDialog(GameScene gameScene)
    {
        if (G.GameContext.StageDesc.Type == RegionType.Event)
        {
            int regionId = G.GameContext.StageDesc.ParentRegion.Id;
            bool isNewRecord = false;
            int maxScore;
            // A region with no entry leaves maxScore at 0, which the next check treats as having
            // no record.
            G.MainContext.RegionMaxScores.TryGetValue(regionId, out maxScore);
            int score = GameRule.Data.CalcEventRegionPlayScore(G.GameContext.StageId, (int) G.GameContext.WaveProgress,
                G.GameContext.WavePlayTimes, G.GameContext.GameContinueCount);
            // A missing or non-positive record is replaced by any score. Example: stored 1200 and
            // score 1500 stores 1500 and marks a new record, while score 900 leaves 1200 in place
            // and shows 900 against it.
            if (maxScore <= 0 || score > maxScore)
            {
                maxScore = score;
                G.MainContext.RegionMaxScores[regionId] = maxScore;
                isNewRecord = true;
            }

            UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameEventResultDialog>(new GameEventResultDialog.Argument
            {
                PlayTime = G.GameContext.PlayTime,
                Score = score,
                MaxScore = maxScore,
                IsNewRecord = isNewRecord
            }, UiManager.ShowModalOption.BlackCurtain);
            yield return gameScene.StartCoroutine(dlg.WaitForHide());
        }
    }

    /// <summary>
    /// Defeat sequence: it freezes the field, plays the defeat animation, may offer a continue, and
    /// otherwise records the loss, shows results and leaves the scene.
    /// </summary>
    public static IEnumerator ProcessDefeat(this GameScene gameScene)
    {
        ReportStats(gameScene);
        gameScene.EnableMenuButtons(false);
        gameScene.EnableSkillButtons(false);

        // Resets to normal speed here because the defeat animation applies its own slow motion.
        Time.timeScale = 1f;

        AudioController.StopMusic(.5f);
        AudioController.Play("Wall_HpZero");

        gameScene.Background.OnCoreDefeated();
        // Spawning is paused, and every spawned monster is force-stunned and loops its Victory
        // animation; ProcessContinueGame reverses all three.
        gameScene.Controller.WaveManager.PauseSpawn = true;
        foreach (var monster in gameScene.Controller.WaveManager.GetSpawnedMonsters())
        {
            monster.GetCondition(MonsterCondition.Stun).SetForceActive(true);
            monster.GetComponent<MonsterAnimator>().PlayAnimation("Victory", true);
        }

        gameScene.Controller.Party.StopMove();
        gameScene.Controller.Party.SetBlockInput(true);

        yield return gameScene.StartCoroutine(ProcessDefeatAnimation(gameScene));

        // Continue?
        if (G.Comm != null)
        {
            // A negative GameContinueCountMax means continues are unlimited. Otherwise, with a max
            // of 2, a continue is offered only while the count is 0 or 1.
            if (GameRule.Data.GameContinueCountMax < 0 ||
                G.GameContext.GameContinueCount < GameRule.Data.GameContinueCountMax)
            {
                // The continue dialog needs a VIP level at least equal to that of the ContinueGame
                // shop product, and it is never offered on Gauntlet stages.
                if (G.Uc.User.VipLevel >= ShopProduct.Table[EidTable.ShopProduct.ContinueGame].VipLevel
                    && G.GameContext.StageDesc.Type != RegionType.Gauntlet)
                {
                    // The game is frozen while the continue dialog is open and set back to normal
                    // speed once it hides.
                    Time.timeScale = 0f;

                    UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameContinueDialog>(null,
                        UiManager.ShowModalOption.BlackCurtain);
                    yield return gameScene.StartCoroutine(dlg.WaitForHide());

                    Time.timeScale = 1;

                    // A true return value resumes play, and yield break skips all defeat
                    // bookkeeping (fail count, defeat count, results and leaving the scene).
                    if (dlg.ReturnValue != null && (bool) dlg.ReturnValue)
                    {
                        yield return gameScene.StartCoroutine(ProcessContinueGame(gameScene));
                        yield break;
                    }
                }
            }
        }

        // Counterpart of the reset in ProcessWin: a loss on the stage after the player's highest
        // stage adds to its fail counter.
        if (IsStageNextToMaxStage(G.GameContext.StageId))
        {
            G.NudgeManager.Parameter.IncNextMaxStageFailCount();
        }

        // Spawning is unpaused and then cleared before FinishGame reports the game over.
        gameScene.Controller.WaveManager.PauseSpawn = false;
        gameScene.Controller.WaveManager.ClearSpawn();

        yield return
            gameScene.StartCoroutine(gameScene.FinishGame(GameCommon.Message.GameResult.GameOver));

        yield return gameScene.StartCoroutine(ProcessResultDialog(gameScene));

        AudioController.Play("Defeat");

        UiDialogHandle rewardDlg = G.UiManager.ShowModalRoot<GameSelectRewardDialog>(new GameSelectRewardDialog.Argument
        {
            Rewards = gameScene.Rewards,
            RewardMores = gameScene.RewardMores,
            BuyMoreProductId = 0,
            Result = GameCommon.Message.GameResult.GameOver
        }, UiManager.ShowModalOption.None);
        yield return gameScene.StartCoroutine(rewardDlg.WaitForHide());

        // Set here and cleared by ProcessWin, so MainContext knows whether the last game ended in
        // defeat.
        G.MainContext.LastGameDefeatedAndNeedToShowMessage = true;

        G.MainContext.IncreaseStageDefeatCount(G.GameContext.StageId);
        LeaveScene();
    }


    /// <summary>
    /// Flashes the cover red and fades it out, then drops the core and plays each party member's
    /// death in turn.
    /// </summary>
    private static IEnumerator ProcessDefeatAnimation(this GameScene gameScene)
    {
        gameScene.MainCover.gameObject.SetActive(true);
        gameScene.MainCover.color = new Color(1,0,0,0);
        TweenUtility.TweenTo(gameScene.MainCover, "color", Color.red, .3f, false, 0f, 1,
            Holoville.HOTween.LoopType.Restart, true, Holoville.HOTween.EaseType.Linear);
        yield return new WaitForSeconds(.3f);

        // Slow motion applies during the fade-out, so this 0.3-second wait lasts about 1 real
        // second; normal speed returns once the cover is hidden.
        Time.timeScale = .3f;

        TweenUtility.TweenTo(gameScene.MainCover, "color", new Color(1,0,0,0), .3f, false, 0f, 1,
            Holoville.HOTween.LoopType.Restart, true, Holoville.HOTween.EaseType.Linear);
        yield return new WaitForSeconds(.3f);

        gameScene.MainCover.gameObject.SetActive(false);

        Time.timeScale = 1f;

        gameScene.Background.ShowCoreFalling();

        // The background effect runs on its own coroutine, alongside the staggered character
        // deaths.
        gameScene.StartCoroutine(BackgroundController.ProcessCoreStateChangeEffect(3));

        GameCharacter[] characters = gameScene.Controller.Party.GetCharacters().ToArray();
        foreach (var character in characters)
        {
            yield return new WaitForSeconds(0.35f);

            CharacterAnimator animator = character.GetComponent<CharacterAnimator>();
            animator.PlayDie();
            animator.SetShadowEnable(false);
        }

        // Pads the character phase to about 4 seconds: with 3 characters, 3 × 0.35 = 1.05 s has
        // already passed, leaving 2.95 s.
        yield return new WaitForSeconds(4 - (characters.Length * 0.35f));
    }


    /// <summary>
    /// Undoes the defeat state set by ProcessDefeat so play resumes in the same scene.
    /// </summary>
    private static IEnumerator ProcessContinueGame(this GameScene gameScene)
    {
        // Bgm
        var bgm = gameScene.Controller.WaveManager.IsBossWave() ? "Boss" : G.GameContext.StageDesc.Bgm;
        // Boss waves resume the "Boss" track, and other waves resume the stage's own music, which
        // is played only when it is non-empty and a valid audio ID.
        if (!string.IsNullOrEmpty(bgm) && AudioController.IsValidAudioID(bgm))
        {
            AudioController.PlayMusic(bgm);
        }

        gameScene.Controller.Core.Revive();
        gameScene.Background.ShowCoreRestore();

        gameScene.SetTankHpIconState(GameScene.TankHpIconState.Normal);
        gameScene.CoreInfo.HitBg.gameObject.SetActive(false);

        // Monsters stay stunned for one more second after the core revives.
        yield return new WaitForSeconds(1f);

        // Removes the forced stun and stops the looping Victory animation started in
        // ProcessDefeat.
        foreach (var monster in gameScene.Controller.WaveManager.GetSpawnedMonsters())
        {
            monster.GetCondition(MonsterCondition.Stun).SetForceActive(false);
            monster.GetComponent<MonsterAnimator>().StopAnimation();
        }
        var characters = gameScene.Controller.Party.GetCharacters();
        // Resets each character's death animation and turns its shadow back on, both of which
        // ProcessDefeatAnimation changed.
        foreach (var animator in characters.Select(c => c.GetComponent<CharacterAnimator>()))
        {
            animator.ResetAnimation();
            animator.SetShadowEnable(true);
        }

        gameScene.Controller.WaveManager.PauseSpawn = false;

        gameScene.Controller.Party.SetBlockInput(false);

        // ProcessDefeat compares this count with GameContinueCountMax to decide whether another
        // continue can be offered.
        ++G.GameContext.GameContinueCount;
        gameScene.EnableMenuButtons(true);
        gameScene.EnableSkillButtons(true);

        gameScene.SetupGameSpeed();

        gameScene.Controller.RestoreResultState();
    }

    /// <summary>
    /// Horde finish: the result depends on the wave reached, and the end is reported to the server
    /// after the result dialog closes.
    /// </summary>
    public static IEnumerator ProcessFinishHorde(this GameScene gameScene)
    {
        ReportStats(gameScene);

        gameScene.EnableMenuButtons(false);
        gameScene.EnableSkillButtons(false);

        gameScene.Controller.Party.StopMove();

        gameScene.Controller.WaveManager.ClearSpawn();

        Time.timeScale = .3f;

        foreach (var monster in gameScene.Controller.WaveManager.GetSpawnedMonsters())
        {
            // Every monster still listed as spawned is force-stunned for the rest of the sequence.
            monster.GetCondition(MonsterCondition.Stun).SetForceActive(true);
        }

        yield return new WaitForSeconds(.9f);
        Time.timeScale = 1f;

        while (gameScene.Controller.IsBossLooting())
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        ItemDropProcedure.GatherAllLootItem(gameScene.Controller);
        AudioController.Play("Success");

        gameScene.StartCoroutine(ProcessFireWork(gameScene));

        yield return new WaitForSeconds(2f);

        // end game  
        gameScene.Controller.Party.SetBlockInput(true);
        // Only reaching exactly HordeMaxWave counts as a win. For example, with a max of 30,
        // ending on wave 25 gives GameOver.
        GameCommon.Message.GameResult result = gameScene.Controller.WaveManager.CurrentWaveIndex == GameRule.Data.HordeMaxWave
            ? GameCommon.Message.GameResult.Win
            : GameCommon.Message.GameResult.GameOver;
        yield return gameScene.StartCoroutine(gameScene.FinishGame(result));

        // ClearReward is the first entry of RewardExtras when it has any, otherwise null.
        UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameHordeResultDialog>(new GameHordeResultDialog.Argument
        {
            GoldGain = G.GameContext.ResultStat.Gold,
            Rewards = gameScene.Rewards,
            ClearReward = (object) gameScene.RewardExtras != null && gameScene.RewardExtras.Count > 0
                ? (Goods?) gameScene.RewardExtras.First()
                : (Goods?) null
        }, UiManager.ShowModalOption.BlackCurtain);
        yield return gameScene.StartCoroutine(dlg.WaitForHide());

        //  end game (for send horde)
        if (G.Comm != null)
        {
            // PqEndGame is sent only when G.Comm exists, and the coroutine waits for the send to
            // finish before leaving the scene.
            Communicator.Call call = new Communicator.Call(new PqEndGame {FriendRewardIndex = -1});
            yield return gameScene.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        }

        LeaveScene();
    }

    /// <summary>
    /// Friend raid finish using the result supplied by the caller; fireworks play only on a win,
    /// and the reward dialog is shown with a None result.
    /// </summary>
    public static IEnumerator ProcessFinishFriendRaid(this GameScene gameScene, GameResult result)
    {
        ReportStats(gameScene);

        gameScene.EnableMenuButtons(false);

        gameScene.Controller.Party.StopMove();

        Time.timeScale = .3f;
        yield return new WaitForSeconds(.9f);
        Time.timeScale = 1f;

        while (gameScene.Controller.IsBossLooting())
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);

        ItemDropProcedure.GatherAllLootItem(gameScene.Controller);
        AudioController.Play("Success");

        if (result == GameResult.Win)
        {
            gameScene.StartCoroutine(ProcessFireWork(gameScene));
        }

        yield return new WaitForSeconds(2f);

        gameScene.Controller.Party.SetBlockInput(true);

        gameScene.EnableSkillButtons(false);

        yield return gameScene.StartCoroutine(gameScene.FinishGame(result));

        // 본인이 레이드를 토벌한게 아닌 경우
        int finisherUid = G.GameContext.FriendRaidResultInstance.FinisherUid;
        // When a positive finisher uid belongs to someone other than the local player, a notice is
        // shown and awaited before the rewards.
        if (finisherUid > 0 && finisherUid != G.Uid)
        {
            UiDialogHandle dlg = UiMessageBox.ShowMessageBox(
                    Core.Utility.Nls.Str("절친에 의해 레이드가 토벌 되었습니다.") + "\n" +
                    Core.Utility.Nls.Str("이번 전투에서 입힌 데미지는 0으로 처리됩니다.") + "\n" +
                    Core.Utility.Nls.Str("도전이 종료 됩니다."),
                    Core.Utility.Nls.Str("도전 종료"));
            yield return gameScene.StartCoroutine(dlg.WaitForHide());
        }

        // The reward dialog gets custom done-button text and must close before the raid result
        // dialog opens.
        yield return gameScene.StartCoroutine(G.UiManager.ShowModalRoot<GameSelectRewardDialog>(new GameSelectRewardDialog.Argument
        {
            Rewards = gameScene.Rewards,
            RewardMores = gameScene.RewardMores,
            Result = GameResult.None
            , DoneButtonText = Core.Utility.Nls.Str("도전결과 보기"),
        }, UiManager.ShowModalOption.None).WaitForHide());

        {
            // The raid result dialog shows the damage recorded before play, the raid result
            // instance and the first reward.
            UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameFriendRaidResultDialog>(new GameFriendRaidResultDialog.Argument
            {
                FriendRaidAttackDamageBeforePlay = G.GameContext.FriendRaidAttackDamageBeforePlay,
                FriendRaidResultInstance = G.GameContext.FriendRaidResultInstance,
                Reward = gameScene.Rewards.First()
            }, UiManager.ShowModalOption.BlackCurtain);
            yield return gameScene.StartCoroutine(dlg.WaitForHide());
        }

        // end game (for send friend raid)
        if (G.Comm != null)
        {
            Communicator.Call call = new Communicator.Call(new PqEndGame {FriendRewardIndex = -1});
            yield return gameScene.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        }

        LeaveScene();
    }

    /// <summary>
    /// Endless finish: the result is always Win, and record rewards are shown on top of the
    /// distance result dialog.
    /// </summary>
    public static IEnumerator ProcessFinishEndless(this GameScene gameScene)
    {
        ReportStats(gameScene);

        gameScene.EnableMenuButtons(false);
        gameScene.EnableSkillButtons(false);
        // Unlike the other finishes, this one also disables the tag buttons.
        gameScene.EnableTagButtons(false);

        gameScene.Controller.Party.StopMove();
        gameScene.Controller.WaveManager.ClearSpawn();
        gameScene.Controller.WaveManager.PauseSpawn = true;

        Time.timeScale = .3f;

        foreach (var monster in gameScene.Controller.WaveManager.GetSpawnedMonsters())
        {
            monster.GetCondition(MonsterCondition.Stun).SetForceActive(true);
        }

        yield return new WaitForSeconds(.9f);
        Time.timeScale = 1f;

        while (gameScene.Controller.IsBossLooting())
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        ItemDropProcedure.GatherAllLootItem(gameScene.Controller);
        AudioController.Play("Success");

        gameScene.StartCoroutine(ProcessFireWork(gameScene));

        yield return new WaitForSeconds(2f);

        gameScene.Controller.Party.SetBlockInput(true);

        GameResult result = GameResult.Win;

        // Captured before FinishGame, so the dialog compares this run with the record as it stood
        // when the game ended.
        int prevMaxDistance = G.Uc.User.EndlessMaxDistance;

        yield return gameScene.StartCoroutine(gameScene.FinishGame(result));

        int accumDistance = G.GameContext.AccumDistance;
        // Opened without waiting; it stays up beneath the reward dialogs and is awaited only at
        // the end.
        UiDialogHandle dlg = G.UiManager.ShowModalRoot<GameEndlessResultDialog>(new GameEndlessResultDialog.Argument()
        {
            AccumDistance = accumDistance,
            PrevMaxDistance = prevMaxDistance,
            ConfirmDelay = 1,
        }, UiManager.ShowModalOption.BlackCurtain);

        yield return new WaitForSeconds(0.7f);

        if (G.GameContext.MaxDistanceRewards != null)
            {
                // Subtracting the number of new rewards from the stored reward index gives the
                // threshold slot for the first new reward. Example: index 5 with 2 rewards uses
                // distances[3] and distances[4].
                int rewardStartIndex = G.Uc.User.EndlessMaxDistanceRewardIndex - G.GameContext.MaxDistanceRewards.Count;
                int i = 0;
                while (i < G.GameContext.MaxDistanceRewards.Count)
                {
                    UiDialogHandle rewardDlg = G.UiManager.ShowModalRoot<BestRecordRewardDialog>(new BestRecordRewardDialog.Argument
                    {
                        Title = Core.Utility.Nls.Str("최고 기록 달성"),
                        Rewards = new[] { G.GameContext.MaxDistanceRewards[i] },
                        Description = Core.Utility.Nls.Str("최고 기록을 갱신하여 보상을 획득하였습니다."),
                        Record = GameRule.Data.EndlessMaxDistanceRewardDistances[rewardStartIndex + i] + "m"
                    }, UiManager.ShowModalOption.BlackCurtain);
                    yield return gameScene.StartCoroutine(rewardDlg.WaitForHide());

                    i++;
                }
            }

        // Each daily accumulated-distance reward gets its own dialog, and every one shows this
        // run's accumDistance in its description.
        if (G.GameContext.AccumDistanceRewards != null)
        {
            int i = 0;
            while (i < G.GameContext.AccumDistanceRewards.Count)
            {
                UiDialogHandle rewardDlg = G.UiManager.ShowModalRoot<BestRecordRewardDialog>(new BestRecordRewardDialog.Argument
                {
                    Title = Core.Utility.Nls.Str("일일 누적 기록 보상"),
                    Rewards = new [] { G.GameContext.AccumDistanceRewards[i] },
                    Description = Core.Utility.Nls.Format("누적거리 {0}m를 달성하여 보상을 획득하였습니다.", accumDistance),
                }, UiManager.ShowModalOption.BlackCurtain);
                yield return gameScene.StartCoroutine(rewardDlg.WaitForHide());

                i++;
            }
        }

        // The distance result dialog is awaited last, after every reward dialog has closed.
        yield return gameScene.StartCoroutine(dlg.WaitForHide());

        //  end game (for send endless)
        if (G.Comm != null)
        {
            Communicator.Call call = new Communicator.Call(new PqEndGame { FriendRewardIndex = -1 });
            yield return gameScene.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        }

        LeaveScene();
    }

    /// <summary>
    /// Spawns ten firework bursts 0.3 s apart under the UI root, each using a random prefab at a
    /// random spot within ±320 × ±180 local units.
    /// </summary>
    private static IEnumerator ProcessFireWork(this GameScene gameScene, UIWidget renderQueueTarget = null)
    {
        for (int i = 0; i < 10; ++i)
        {
            ParticleSystem particlePrefab = gameScene.FireworkEffects[Random.Range(0, gameScene.FireworkEffects.Length)];

            ParticleSystem eff = ParticleUtil.Spawn(ParticleCategory.Default, particlePrefab, gameScene.UiRootPanel,
                "NGUI", true, true);

            // A failed spawn is skipped, but the wait still runs, so the loop always takes ten
            // steps.
            if (eff != null)
            {
                eff.transform.localScale = Vector3.one;
                eff.transform.localPosition = CommonUtil.RandomVector3Range(new Vector3(-8 * 40, -8 * 22.5f, 0),
                    new Vector3(8 * 40, 8 * 22.5f, 0));

                RenderQueueModifier renderQueueModifier = eff.GetComponent<RenderQueueModifier>();
                if (renderQueueModifier != null)
                {
                    // Every caller here uses the default, so the render-queue target is set to
                    // null.
                    renderQueueModifier.Target = renderQueueTarget;
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Copies the whole-game average and last minimum FPS into GameContext and logs them as
    /// milliseconds per frame under the stage id. For example, 50 FPS is logged as 1000 / 50 = 20.
    /// </summary>
    private static void ReportStats(this GameScene gameScene)
    {
        Fps fps = gameScene.GetComponent<Fps>();
        G.GameContext.GameFpsAvg = fps.WholeFps;
        G.GameContext.GameFpsMin = fps.LastFpsMin;

        string label = G.GameContext.StageId.ToString();
        G.ActivityLogger.LogTiming("GameAvg", label, (int)(1000 / G.GameContext.GameFpsAvg));
        G.ActivityLogger.LogTiming("GameMin", label, (int)(1000 / G.GameContext.GameFpsMin));
    }

    /// <summary>
    /// Picks the next level by the first matching case: the intro tutorial, offline mode, the two
    /// dev modes, then the stage's region type; any type not listed goes to ResultScene.
    /// </summary>
    private static void LeaveScene()
    {
        if (G.GameContext.TutorialSequenceId == TutorialSequenceId.IntroGame)
        {
            Debug.Log("LoadLevel(\"ResultScene\")");
            Application.LoadLevel("ResultScene");
        }
        else if (G.GameContext.OfflineGameMode)
        {
            Debug.Log("LoadLevel(\"LoginScene\")");
            Application.LoadLevel("LoginScene");
        }
        else if (G.GameContext.DevTestMode != null)
        {
            Debug.Log("LoadLevel(\"DevTestScene\")");
            Application.LoadLevel("DevTestScene");
        }
        else if (G.GameContext.DevCharacterToolMode)
        {
            Debug.Log("LoadLevel(\"DevCharacterScene\")");
            Application.LoadLevel("DevCharacterScene");
        }
        else if (G.GameContext.StageDesc.Type == RegionType.Stage)
        {
            // Stage and Gauntlet both return to the main scene in adventure-stage mode.
            G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
            Debug.Log("LoadLevel(\"MainScene\")");
            Application.LoadLevel("MainScene");
        }
        else if (G.GameContext.StageDesc.Type == RegionType.FriendRaid)
        {
            G.MainContext.ReturnMode = MainContext.ReturnModeType.FriendRaidEntrance;
            // Friend raids also hand the raid result instance to MainContext for the entrance
            // screen.
            G.MainContext.ReturnModeFriendRaidInstance = G.GameContext.FriendRaidResultInstance;
            Debug.Log("LoadLevel(\"MainScene\")");
            Application.LoadLevel("MainScene");
        }
        else if (G.GameContext.StageDesc.Type == RegionType.Gauntlet)
        {
            G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
            Debug.Log("LoadLevel(\"MainScene\")");
            Application.LoadLevel("MainScene");
        }
        else
        {
            Debug.Log("LoadLevel(\"ResultScene\")");
            Application.LoadLevel("ResultScene");
        }
    }
    
    /// <summary>
    /// True when the stage is the one right after the player's highest stage, which is what the
    /// nudge fail counters track.
    /// </summary>
    private static bool IsStageNextToMaxStage(int stageId)
    {
        // With MaxStage at 0, only the first stage counts as next.
        if (G.Uc.User.MaxStage == 0 && stageId == EidTable.Stage.FirstStage)
        {
            return true;
        }

        // A MaxStage missing from the table, or with no NextStage, gives false.
        Stage maxStage = Stage.Table.TryGet(G.Uc.User.MaxStage);
        if (maxStage != null && maxStage.NextStage != null && maxStage.NextStage.Id == stageId)
        {
            return true;
        }

        return false;
    }
}
