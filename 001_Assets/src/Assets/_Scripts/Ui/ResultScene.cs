/*
 * Drives the post-battle result screen as one coroutine chain. ProcessShow runs these steps in
 * order: the result banner, the party member slots, the reward row or a tip, the user exp bar, the
 * friend reward and end-game request, the stage and best-score reward dialogs, and finally a wait
 * for a return button before MainScene loads. Shared state lives in three places: G.GameContext
 * holds what happened in the battle, G.Uc holds the user's current values, and G.MainContext
 * records where MainScene should resume. Animations and timed waits go through a TweenerSkipper
 * that Start creates and OnDisable kills. Button handlers only set _selectedReturnMode; the
 * waiting coroutines poll it, and FlushAndGoMain passes it on to MainContext.ReturnMode.
 */
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ResultScene : SceneObject
{
    /// <summary>
    /// Horizontal gap between party member slots. ProcessShowPartyMembers centres the row by
    /// starting at -(count-1)*SlotOffset/2.
    /// </summary>
    private const float SlotOffset = 230f;
    /// <summary>
    /// Gap between reward slots in ShowRewards, used the same way to centre the reward row.
    /// </summary>
    private const float RewardSlotOffset = 100f;
    /// <summary>
    /// Minimum time after a character's exp tween starts before ShowLevelUp reveals the level-up
    /// image.
    /// </summary>
    private const float LevelUpDuration = 0.5f;
    /// <summary>
    /// Seconds the level-up image stays fully visible before it fades out.
    /// </summary>
    private const float LevelUpEffectDisplayDuration = 2.3f;

    public ResultSceneAccessor Accessor;
    public ResultScene_FriendRewardDialog FriendRewardDialog;

    /// <summary>
    /// The return button handlers set this. None means no choice has been made yet, and the wait
    /// loops in ProcessWaitReturnButton and ProcessWaitDefeatReturnButton spin until it changes.
    /// </summary>
    private MainContext.ReturnModeType _selectedReturnMode;
    /// <summary>
    /// Created in Start, so it is still null during Awake. The timed waits and tweens of the
    /// showing steps go through it, and OnTouchToSkipClick switches it into skip mode.
    /// </summary>
    private TweenerSkipper _skipper;
    /// <summary>
    /// Last user level reached while the user exp bar filled. Once it is non-null, ProcessShow
    /// shows the after-level-up nudge.
    /// </summary>
    private int? _userLevelUp;

    private bool IsHorde { get { return G.GameContext.StageDesc.Type == RegionType.Horde; } }
    private bool IsEndless { get { return G.GameContext.StageDesc.Type == RegionType.Endless; } }

    /// <summary>
    /// Horde and Endless stages always count as a victory here, and so does FirstDefeat. Code that
    /// needs a real win checks GameContext.Result == Victory instead: the win sound, the blue
    /// background, the gold reward and the Try Again and Next Stage buttons.
    /// </summary>
    private bool IsVictory
    {
        get { return IsHorde || IsEndless || G.GameContext.Result == GameResult.Victory || G.GameContext.Result == GameResult.FirstDefeat; }
    }

    /// <summary>
    /// Runs before Start. When no GameContext exists, it builds one with a fixed party, result
    /// stats and reward lists, and sets matching user and item levels in G.Uc, so every step in
    /// ProcessShow has values to read.
    /// </summary>
    protected void Awake()
    {
        OnActive();

        OfflineHelper.Init();

        if (G.GameContext == null)
        {
            int random = UnityEngine.Random.Range(0, 1);

            G.GameContext = new GameContext()
            {
                StageId = EidTable.Stage.FirstStage,
                Members = new GameContext.Member[] {
                    new GameContext.Member() {InventoryItemId = 1, CharacterId = 10003231, Level = 1},
                    new GameContext.Member() {InventoryItemId = 2, CharacterId = 10007441, Level = 2},
                    new GameContext.Member() {InventoryItemId = 3, CharacterId = 10004341, Level = 3},
                    new GameContext.Member() {InventoryItemId = 4, CharacterId = 10000821, Level = 4},
                    new GameContext.Member() {InventoryItemId = -1, CharacterId = 10005521, Level = 5},
                },
                CoplayFriendUid = 1,
                Result = GameResult.Victory,
                WaveProgress = 1,
                CoreHealth = 1f,

                ResultStat = new GameResultStat()
                {
                    Exp = 1234, ExpBonusRatio = 1f,
                    Gold = 5678, GoldBonusRatio = 1f,
                    Fame = 10, FameBonusRatio = 1f,
                    CharacterOldLevels = new List<short>() {30, 2, 3, 20},
                    CharacterOldExps = new List<int>() {0, 10, 10, 20},

                    RegionClear = false,
                    RankUp = false,

                    StageGrade = random == 0 ? UserStageGrade.Excellent : UserStageGrade.Great,
                    NewStageGradeRecorded = random == 0,

                    UserOldExp = 0,
                    UserOldLevel = 1,
                },

                Rewards = new List<Goods>() {
                    Goods.Gold(1),
                    Goods.Fame(1),
                    Goods.Stamina(1),
                    Goods.QuickPlayTicket(2),
                    Goods.Character(10000821, 0),
                    Goods.Character(10000821, 0),
                },

                FriendRewardIndices = new List<int>() { 2, 3, 4 },
                StageRewards = new List<Goods>() { Goods.Character(10000823), Goods.Ruby(50) },
                RegionMaxScoreRewards = new List<Goods>() { Goods.Ruby(5), Goods.Ruby(5) },
            };

            G.Uc.User.Level = 2;
            G.Uc.User.Exp = 1;
            G.Uc.Items[1] = G.Uc.Items[1].SetLevelAndExp(30, 0);
            G.Uc.Items[2] = G.Uc.Items[2].SetLevelAndExp(3, 100);
            G.Uc.Items[3] = G.Uc.Items[3].SetLevelAndExp(3, 200);
            G.Uc.Items[4] = G.Uc.Items[4].SetLevelAndExp(20, 250);

            // With two max-score rewards the index is 1, so the region's stored max score becomes
            // that threshold plus 100. ProcessShowRegionMaxScoreRewards later reads this score
            // back.
            int scoreListIndex = Math.Max(G.GameContext.RegionMaxScoreRewards.Count - 1, 0);
            G.Uc.RegionMaxScores[EidTable.Region.FirstRegion] = GameRule.Data.EventRegionMaxScoreRewardScores[scoreListIndex] + 100;
            G.MainContext.RegionId = EidTable.Region.FirstRegion;
            G.MainContext.StageId = EidTable.Stage.FirstStage;
        }
    }

    /// <summary>
    /// Runs after Awake, so G.GameContext is set by now. Records the played stage for MainScene,
    /// then starts ProcessShow, which runs the rest of the scene.
    /// </summary>
    protected void Start()
    {
        OnStart();

        _skipper = new TweenerSkipper();
        _skipper.Initialize();

        G.MainContext.LastPlayedStageId = G.GameContext.StageId;
        G.MainContext.LastGameDoneAndNeedToShowMessage = true;

        if (IsVictory)
        {
            // Holds the stage id only when GameContext.StageCleared is false; otherwise 0 is
            // stored.
            G.MainContext.FirstClearedStageId = G.GameContext.StageCleared ? 0 : G.GameContext.StageId;
        }

        StartCoroutine(ProcessShow());

        if (G.ActivityLogger.Initialized)
        {
            // A stage counted by IsVictory logs as Victory here, so Horde and Endless results
            // always log Victory even though the event message carries the raw Result.
            string screenName = string.Format("Result/{0}/{1}", G.GameContext.StageId, IsVictory ? "Victory" : "Defeat");
            string message = string.Format("Result={0}", G.GameContext.Result);
            G.ActivityLogger.LogScreen(screenName);
            G.ActivityLogger.LogEvent("Game", "Finish", message, G.GameContext.StageId);
        }
    }

    protected void Update()
    {
        OnUpdate();

        // Releasing the Escape key is routed to the same back handling that dialogs use.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnEscapeButtonClick();
        }
    }

    private void OnEscapeButtonClick()
    {
        // Back input is ignored while a network send is in flight.
        if (G.IsChannelBusy)
        {
            return;
        }

        // A playing cut scene takes the back press first. Otherwise the topmost modal dialog gets
        // it, and if no modal is open nothing happens.
        if (G.CutSceneManager != null && G.CutSceneManager.IsPlayingCutScene)
        {
            var cutSceneObject = FindObjectOfType<CutSceneObject>();
            cutSceneObject.OnBackButtonClick();
        }
        else
        {
            var handle = G.UiManager.GetLastModalHandle();
            if (handle != null)
            {
                handle.Dialog.OnBackButtonClick();
            }
        }
    }

    protected void OnDisable()
    {
        // _skipper is only created in Start, so it can still be null if the object is disabled
        // before that.
        if (_skipper != null)
        {
            _skipper.Kill();
        }
    }

    /// <summary>
    /// Most steps are awaited before the next one begins. The friend raid dialog is the exception:
    /// it stays open while the return buttons are set up. The order decides which dialogs appear
    /// after which, and the end-game request inside ProcessFriendReward is sent before the stage
    /// and best-score reward dialogs open.
    /// </summary>
    private IEnumerator ProcessShow()
    {
        if (IsVictory)
        {
            // The bottom frame appears only for results counted as victories.
            Accessor.BottomFrame.SetActive(true);
        }

        yield return StartCoroutine(ProcessShowGameResult());

        yield return StartCoroutine(ProcessShowPartyMembers());

        // Turns skip mode off before the reward row is built.
        _skipper.StopSkip();

        ShowRewardsOrTip();
        // Reward slot colliders stay off while the following dialogs play. They are switched back
        // on after the new-character step.
        SetRewardSlotTouchEnable(false);

        _skipper.StopSkip();
        yield return StartCoroutine(ProcessShowUserExpGain());

        yield return StartCoroutine(ProcessFriendReward());

        yield return StartCoroutine(ProcessShowStageReward());
        yield return StartCoroutine(ProcessShowRegionMaxScoreRewards());

        yield return StartCoroutine(ProcessShowNewCharacters());

        SetRewardSlotTouchEnable(true);

        if (!IsVictory)
        {
            // The stamina returned on defeat is the smaller of what the stage costs and its
            // DefeatRewardStamina. For example, a cost of 8 and a defeat reward of 5 returns 5.
            short requiredStamina = G.GameContext.StageDesc.GetRequiredStamina(G.GameContext.CoplayQuickBonus,
                G.GameContext.IsStaminaDiscount);
            var dlg = G.UiManager.ShowModalRoot<ProductMessageBox>(new ProductMessageBox.Argument()
            {
                Items =
                    new List<Goods>()
                    {
                        Goods.Stamina((int) Math.Min(requiredStamina, G.GameContext.StageDesc.DefeatRewardStamina))
                    },
                Caption = Nls.Str("행동력 반환"),
                Message = Nls.Str("패배하여 행동력을 돌려받았습니다."),
            }, global::UiManager.ShowModalOption.BlackCurtain);
            yield return StartCoroutine(dlg.WaitForHide());
        }

        // 첩보 전투 시작.
        if (G.GameContext.EncounteredFriendRaidInstance != null)
        {
            // The encountered raid is stored by id in G.FriendRaidInstances before the dialog
            // opens.
            FriendRaidData raidInstance = G.GameContext.EncounteredFriendRaidInstance;
            G.FriendRaidInstances[raidInstance.Id] = raidInstance;

            var dlg = G.UiManager.ShowModalRoot<EncounterFriendRaidDialog>(new EncounterFriendRaidDialog.Argument()
            {
                FriendRaidId = raidInstance.FriendRaidId,
            }, global::UiManager.ShowModalOption.BlackCurtain);

            if (dlg != null)
            {
                // The dialog is not awaited. If it closes with true, MainScene loads at once with
                // the raid entrance as the return mode, ahead of any return button choice. If it
                // closes with false, the normal flow goes on.
                dlg.Hidden = (dialog, param) =>
                {
                    bool startEvent = (bool)param;
                    if (startEvent)
                    {
                        G.MainContext.ReturnMode = MainContext.ReturnModeType.FriendRaidEntrance;
                        G.MainContext.ReturnModeFriendRaidInstance = raidInstance;
                        Application.LoadLevel("MainScene");
                    }
                };
            }
        }

        // 레벨업 처리.
        if (_userLevelUp != null)
        {
            // _userLevelUp is only set inside ProcessShowUserExpGain, which runs only for results
            // counted as victories.
            G.NudgeManager.ShowMessage(NudgeManager.MomentType.AfterLevelUp);
        }

        if (IsVictory)
        {
            yield return StartCoroutine(ProcessWaitReturnButton());
        }
        else
        {
            yield return StartCoroutine(ProcessWaitDefeatReturnButton());
        }

        // Reached only after a button handler has set _selectedReturnMode.
        yield return StartCoroutine(FlushAndGoMain());
    }

    /// <summary>
    /// Paints the background, plays the result sound and fills the stage labels. It then loads and
    /// starts the result splash animation and may show the time needed for an Excellent grade.
    /// After half a second it fades in the play time.
    /// </summary>
    private IEnumerator ProcessShowGameResult()
    {
        GameResultStat resultStat = G.GameContext.ResultStat;

        UIButton background = Accessor.Background.GetComponent<UIButton>();
        // Normal, hover and pressed colours all get the same value, so the background button keeps
        // one colour when touched.
        background.GetComponent<UISprite>().color = background.hover = background.pressed = GetBackgroundColor();

        AudioController.Play(G.GameContext.Result == GameResult.Victory ? "Result_Win" : "Result_Lose");

        Stage stage = G.GameContext.StageDesc;
        Region region = stage.ParentRegion;
        // Only Normal regions show the numbered region icon. Other regions hide it and shift the
        // stage name 70 units left.
        if (region.Type == RegionType.Normal)
        {
            Accessor.Stage_RegionIcon.gameObject.SetActive(true);
            Accessor.Stage_RegionNumber.text = region.OrdinalNumber.ToString();
        }
        else
        {
            Accessor.Stage_RegionIcon.gameObject.SetActive(false);
            Accessor.Stage_RegionNumber.text = string.Empty;
            Accessor.Stage_NameLabel.transform.localPosition += Vector3.left * 70f;
        }
        Accessor.Stage_NameLabel.text = stage.ToLocaleString();

        string resultString = IsVictory ? "Victory" : "Defeated";
        string animationName = SpineHelper.GetResultAnimationName(stage.Type, IsVictory, resultStat.StageGrade);
        // The splash model must finish loading before its animation name is set and its text slot
        // is bound to PlayResult.
        yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(Accessor.ResultSplash, "GameSpine/EndSequence/Model" + resultString));
        Accessor.ResultSplash.gameObject.SetActive(true);
        Accessor.ResultSplash.animationName = animationName;
        SpineHelper.BindSlotWithGameObject(Accessor.ResultSplash, "text", Accessor.PlayResult);

        Accessor.VictoryText.gameObject.SetActive(IsVictory);
        Accessor.DefeatText.gameObject.SetActive(!IsVictory);

        // The Excellent hint appears only when three things hold: the stored grade is below
        // Excellent, this run's grade is below Excellent, and the stage defines a required time
        // for Excellent. When it appears, the play info block is scaled to 1.2 and moved up 140.
        if (region.Type == RegionType.Normal || region.Type == RegionType.EventQuest5)
        {
            if (G.Uc.GetStageGrade(stage.GradeId) < UserStageGrade.Excellent &&
                resultStat.StageGrade < UserStageGrade.Excellent)
            {
                TimeSpan? requireTime = stage.GetRequiredPlayTime(UserStageGrade.Excellent);
                if (requireTime != null)
                {
                    Accessor.ResultPlayInfo.transform.localScale = Vector3.one*1.2f;
                    Accessor.ResultPlayInfo.transform.localPosition = Vector3.up*140f;

                    Accessor.RequireTime.SetActive(true);
                    // Minutes and Seconds are components of the TimeSpan, so a limit of 2:05 shows
                    // 2 and 5.
                    Accessor.RequireTimeLabel.text =
                        Nls.Format("{0}분 {1}초 내에 클리어하면 {2}등급과 {3}를 받습니다",
                            requireTime.Value.Minutes,
                            requireTime.Value.Seconds,
                            UserStageGrade.Excellent.GetString(),
                            GameRule.Data.NormalStageFirstTopGradeReward.ToLocaleString());
                }
            }
        }

        // Unlike the other waits in this class, this one runs on an independent time scale.
        yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);

        Accessor.PlayTime.SetActive(true);
        // Play time is truncated to whole seconds, so 125.7 shows as 2 minutes 5 seconds.
        int playTimeInt = (int) G.GameContext.PlayTime;
        Accessor.PlayTimeText.text = Nls.Format("{0}분 {1}초", playTimeInt/60, playTimeInt%60);

        UISprite[] images = Accessor.PlayTime.GetComponentsInChildren<UISprite>();
        UILabel[] texts = Accessor.PlayTime.GetComponentsInChildren<UILabel>();

        // Each sprite and label under PlayTime starts fully transparent and fades in over 0.1
        // seconds.
        foreach (UISprite image in images)
        {
            image.alpha = 0f;
            _skipper.CreateTweenTo(image, "alpha", 1f, 0.1f);
        }

        foreach (UILabel text in texts)
        {
            text.alpha = 0f;
            _skipper.CreateTweenTo(text, "alpha", 1f, 0.1f);
        }
    }

    /// <summary>
    /// Only Result == Victory gets the blue background. FirstDefeat, and Horde or Endless results
    /// that are not Victory, get red.
    /// </summary>
    private Color GetBackgroundColor()
    {
        if (G.GameContext.Result == GameResult.Victory)
        {
            return new Color(0.39f, 0.82f, 1f);
        }
        return new Color(1f, 0f, 0f);
    }

    /// <summary>
    /// Spawns one slot per party member from MemberTemplate, left to right. Each slot pops from
    /// scale 0 to 1 over 0.2 seconds, with 0.2 seconds between slots and 0.8 seconds after the
    /// last.
    /// </summary>
    private IEnumerator ProcessShowPartyMembers()
    {
        GameResultStat rs = G.GameContext.ResultStat;

        int memberCount = G.GameContext.Members.Count(m => m.InventoryItemId > 0);
        // Centres the row on zero. With 4 members the first slot sits at -345, followed by -115,
        // 115 and 345.
        float slotPosition = -(memberCount - 1)*SlotOffset*0.5f;

        // Only the first four Members entries are read. Index i also picks that member's entry in
        // CharacterOldLevels and CharacterOldExps, so those lists follow the Members order.
        for (int i = 0; i < 4; ++i)
        {
            int itemId = G.GameContext.Members[i].InventoryItemId;
            if (itemId == 0)
            {
                continue;
            }

            GameObject go = NGUITools.AddChild(Accessor.Members, Accessor.MemberTemplate.gameObject);
            go.SetActive(true);
            go.transform.localPosition = new Vector3(slotPosition, 0f, 0f);

            UserItem item = G.Uc.GetItem(itemId);
            UserItem itemOld = item;
            // Without old levels, itemOld stays equal to item, so SetMemberInfo starts no gain
            // animation for the slot.
            if (rs.CharacterOldLevels != null)
            {
                itemOld = itemOld.SetLevelAndExp(rs.CharacterOldLevels[i], rs.CharacterOldExps[i]);
            }
            var accessor = go.GetComponent<ResultMemberSlotAccessor>();
            SetMemberInfo(accessor, itemOld, item);

            go.transform.localScale = Vector3.zero;
            _skipper.CreateTweenTo(go.transform, "localScale", Vector3.one, 0.2f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, true);

            yield return _skipper.WaitForSeconds(this, 0.2f);
            slotPosition += SlotOffset;
        }

        // The template is hidden only after cloning, so the clones made above stay active.
        Accessor.MemberTemplate.gameObject.SetActive(false);

        yield return _skipper.WaitForSeconds(this, 0.8f);
    }

    /// <summary>
    /// Fills a slot with the pre-battle level and exp. If the level or exp changed, it starts
    /// ProcessShowExpLevelGain with a 0.4 second delay and does not wait for it, so the bars of
    /// earlier slots animate while later slots are still appearing.
    /// </summary>
    private void SetMemberInfo(ResultMemberSlotAccessor accessor, UserItem itemOld, UserItem itemNew)
    {
        accessor.LevelLabel.text = string.Format("Lv.{0}", itemOld.Level);
        accessor.LevelUpImage.gameObject.SetActive(false);
        accessor.LevelUpFx.gameObject.SetActive(false);

        // The shadow is shown only for characters whose level did not change.
        accessor.CharacterShadow.gameObject.SetActive(itemOld.Level == itemNew.Level);

        // Uses the Victory or Defeat animation when the character's skeleton has one; otherwise it
        // loops Idle.
        accessor.CharacterPortrait.SetCharacterAsync(itemOld.CharacterId, (portrait) =>
            {
                string state = IsVictory ? "Victory" : "Defeat";
                if (portrait.Spine.skeletonDataAsset.GetSkeletonData(true).FindAnimation(state) != null)
                {
                    portrait.Spine.animationName = state;
                }
                else
                {
                    portrait.PlayAnimation("Idle", true, false);
                }
            });
        UiUtility.SetItemExpInfo(itemOld, accessor.ExpBar, accessor.ExpLabel);

        if (itemOld.Exp != itemNew.Exp || itemOld.Level != itemNew.Level)
        {
            StartCoroutine(ProcessShowExpLevelGain(accessor, itemOld, itemNew, 0.4f));
        }
    }

    /// <summary>
    /// Animates a slot's exp bar over one second in one of two ways. If the level is unchanged, it
    /// tweens the exp straight to the new value. If the level changed, it tweens over the total
    /// gained exp and carries the value across level boundaries.
    /// </summary>
    private IEnumerator ProcessShowExpLevelGain(ResultMemberSlotAccessor accessor, UserItem itemOld, UserItem itemNew, float delay)
    {
        yield return _skipper.WaitForSeconds(this, delay);

        if (G.Config.Sound)
        {
            AudioController.Play("ResultGainExp");
        }

        Character character = itemOld.Character;
        int exp = itemOld.Exp;
        short level = itemOld.Level;

        if (itemOld.Level == itemNew.Level)
        {
            var tweenObj = new TweenObject<int> { Value = itemOld.Exp };
            _skipper.CreateTweenTo(tweenObj, "Value", itemNew.Exp, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, false,
                () =>
                {
                    exp = tweenObj.Value;
                    UiUtility.SetItemExpInfo(character, exp, level, itemNew.MaxLevel, accessor.ExpBar, accessor.ExpLabel);
                });
        }
        else
        {
            CharacterElement element = itemOld.Character.Element;
            // Exactly one element effect is turned on for Earth, Fire, Water or Wind. Any other
            // element leaves all four off.
            accessor.LevelUpFx_Element1.SetActive(element == CharacterElement.Earth);
            accessor.LevelUpFx_Element2.SetActive(element == CharacterElement.Fire);
            accessor.LevelUpFx_Element3.SetActive(element == CharacterElement.Water);
            accessor.LevelUpFx_Element4.SetActive(element == CharacterElement.Wind);

            accessor.LevelUpFx.gameObject.SetActive(true);

            int expOffset = 0;
            // totalExp is the exp gained across all levels. The tween runs a raw value from the
            // old exp to the old exp plus totalExp, and the update callback below splits that
            // value into levels.
            int totalExp = ExpHelper.GetTotalExp(itemOld, itemNew);
            int maxExp = GameRule.Data.GetCharacterLevelExp(itemOld.Character.ExpTableId, itemOld.Level);
            var tweenObj = new TweenObject<int> { Value = itemOld.Exp };
            short oldLevel = itemOld.Level;
            float startTime = Time.time;

            _skipper.CreateTweenTo(tweenObj, "Value", itemOld.Exp + totalExp, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear, false, false, false, false,
                () =>
                {
                    // Worked example: old exp 100, level requirement 200, totalExp 250. At the end
                    // value 350 the loop subtracts 200 once, raises the level and sets expOffset
                    // to 200. The bar then shows 150 against the next level's requirement.
                    exp = tweenObj.Value - expOffset;
                    while (tweenObj.Value - expOffset >= maxExp)
                    {
                        level++;
                        exp -= maxExp;
                        expOffset += maxExp;
                        maxExp = GameRule.Data.GetCharacterLevelExp(itemOld.Character.ExpTableId, level);
                        accessor.LevelLabel.text = "Lv." + level;

                        // Only the first level gained starts ShowLevelUp, so a multi-level gain
                        // shows the image once while the label keeps counting up.
                        if (level == oldLevel + 1)
                        {
                            StartCoroutine(ShowLevelUp(accessor.LevelUpImage, startTime));
                        }
                    }

                    UiUtility.SetItemExpInfo(character, exp, level, itemNew.MaxLevel, accessor.ExpBar, accessor.ExpLabel);
                });
        }
    }

    /// <summary>
    /// Waits until at least LevelUpDuration has passed since the tween began; for example, a level
    /// reached 0.2 seconds in waits another 0.3. It then fades the image in over 0.1 seconds, holds
    /// it for LevelUpEffectDisplayDuration and fades it out.
    /// </summary>
    private IEnumerator ShowLevelUp(UISprite levelUpSprite, float startTime)
    {
        var delay = startTime + LevelUpDuration - Time.time;

        if (delay > 0)
        {
            yield return _skipper.WaitForSeconds(this, delay);
        }

        if (G.Config.Sound)
        {
            AudioController.Play("ResultLevelUp");
        }

        levelUpSprite.gameObject.SetActive(true);
        _skipper.CreateTweenTo(levelUpSprite, "alpha", 1, 0.1f);

        yield return _skipper.WaitForSeconds(this, LevelUpEffectDisplayDuration);

        _skipper.CreateTweenTo(levelUpSprite, "alpha", 0, 0.1f);
    }

    /// <summary>
    /// Runs only for results counted as victories. Fills the user exp bar linearly over one second
    /// of frame time. Each time a level boundary is crossed, it opens a level-up dialog and pauses
    /// the fill until the dialog closes.
    /// </summary>
    private IEnumerator ProcessShowUserExpGain()
    {
        if (!IsVictory)
        {
            yield break;
        }

        GameResultStat rs = G.GameContext.ResultStat;

        int level = rs.UserOldLevel;

        int expOffset = 0;
        // totalExp is measured from the pre-battle exp and level to the user's current exp and
        // level in G.Uc.
        int totalExp = ExpHelper.GetTotalUserExp(rs.UserOldExp, level, G.Uc.User.Exp, G.Uc.User.Level);
        int maxExp = UserLevel.Table[EidHelper.MakeUserLevelId(level)].Exp;

        const float duration = 1f;
        float t = 0f;

        Accessor.UserLevelInfo.gameObject.SetActive(true);
        Accessor.UserLevelLabel.text = string.Format("Lv.{0}", level);
        UiUtility.SetUserExpInfo(rs.UserOldExp, rs.UserOldLevel, Accessor.UserExpBar, Accessor.UserExpLabel);

        while (t < duration)
        {
            // Skip mode is turned off on every frame of this loop.
            _skipper.StopSkip();
            yield return null;

            t += Time.deltaTime;
            // Because duration is 1, Mathf.Min(t, duration) is the fraction done. With old exp 0,
            // a gain of 500 and t at 0.5, exp is 250.
            float exp = rs.UserOldExp + totalExp * Mathf.Min(t, duration);
            // This is an if, not a loop, so at most one level is added per frame. A gain spanning
            // several levels takes several frames and opens one dialog per level.
            if (exp - expOffset >= maxExp)
            {
                level++;
                expOffset += maxExp;
                maxExp = UserLevel.Table[EidHelper.MakeUserLevelId(level)].Exp;
                Accessor.UserLevelLabel.text = string.Format("Lv.{0}", level);

                _userLevelUp = level;
                var dlg = UiManager.ShowModalRoot<UserLevelUpDialog>(new UserLevelUpDialog.Argument()
                {
                    LevelBefore = level - 1,
                    LevelAfter = level,
                }, global::UiManager.ShowModalOption.BlackCurtain);

                // Time spent in the dialog does not count toward t, because t only grows by each
                // frame's deltaTime.
                yield return StartCoroutine(dlg.WaitForHide());
            }

            UiUtility.SetUserExpInfo(exp - expOffset, level, Accessor.UserExpBar, Accessor.UserExpLabel);
        }
    }

    /// <summary>
    /// Results other than Victory get a tip instead of rewards, unless the stage is Horde.
    /// </summary>
    private void ShowRewardsOrTip()
    {
        if (G.GameContext.Result == GameResult.Victory || IsHorde)
        {
            ShowRewards();
        }
        else
        {
            ShowTip();
        }
    }

    private void ShowRewards()
    {
        // When Rewards is set, goodsList is that same list, so the Adds below also append to
        // G.GameContext.Rewards.
        List<Goods> goodsList = G.GameContext.Rewards ?? new List<Goods>();

        if (G.GameContext.Result == GameResult.Victory)
        {
            goodsList.Add(Goods.Gold(G.GameContext.ResultStat.Gold));
        }

        if (G.GameContext.ResultStat.QuickPlayTicket > 0)
        {
            goodsList.Add(Goods.QuickPlayTicket(G.GameContext.ResultStat.QuickPlayTicket));
        }

        if (goodsList.Count > 0)
        {
            goodsList = PackGoods(goodsList);

            GameResultStat rs = G.GameContext.ResultStat;
            // An extra slot for the first top-grade reward is added when this run recorded a new
            // grade of Excellent or better.
            bool showFirstGradeReward = rs.NewStageGradeRecorded && rs.StageGrade >= UserStageGrade.Excellent;

            // Centres the row, counting the extra slot. Three goods start at -100 and sit at -100,
            // 0 and 100; with the extra slot they start at -150, and the extra slot lands at 150.
            float slotPosition = -RewardSlotOffset*(showFirstGradeReward ? goodsList.Count : goodsList.Count - 1)/2;

            foreach (Goods goods in goodsList)
            {
                GameObject go = NGUITools.AddChild(Accessor.Rewards, Accessor.RewardTemplate.gameObject);
                go.transform.localPosition = new Vector3(slotPosition, 0f, 0f);
                go.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                go.SetActive(true);

                RewardTemplateAccessor accessor = go.GetComponent<RewardTemplateAccessor>();
                accessor.ProductSlot.Goods = goods;

                // Tapping a reward to open its detail dialog works only outside tutorial
                // sequences.
                if (G.MainContext.TutorialSequenceId == TutorialSequenceId.Invalid) {
	                accessor.ProductSlot.CharacterSlot.BindClickToDetailDialog();
	                accessor.ProductSlot.SoulStoneSlot.BindClickToDetailDialog();
                }

                slotPosition += RewardSlotOffset;
            }

            if (showFirstGradeReward)
            {
                GameObject go = NGUITools.AddChild(Accessor.Rewards, Accessor.RewardTemplate.gameObject);
                go.transform.localPosition = new Vector3(slotPosition, 0f, 0f);
                go.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                go.SetActive(true);

                RewardTemplateAccessor accessor = go.GetComponent<RewardTemplateAccessor>();
                accessor.ProductSlot.Goods = GameRule.Data.NormalStageFirstTopGradeReward;
            }
        }

        // As with the member template, the template is hidden only after cloning. The reward panel
        // is shown even when the list is empty.
        Accessor.RewardTemplate.gameObject.SetActive(false);
        Accessor.ResultReward.SetActive(true);
    }

    /// <summary>
    /// Picks a tip the user can act on. Without raise access, only tip 0 is possible; with raise
    /// access, tips 0 and 1; with tank raise access, all three. Random.Range with int bounds
    /// excludes the upper bound.
    /// </summary>
    private void ShowTip()
    {
        Accessor.TipPanel.SetActive(true);

        int type = 0;
        if (GameRule.Data.CanUserRaiseTank(G.Uc.User))
        {
            type = UnityEngine.Random.Range(0, 3);
        }
        else if (GameRule.Data.CanUserRaise(G.Uc.User))
        {
            type = UnityEngine.Random.Range(0, 2);
        }

        switch (type)
        {
            case 0:
                Accessor.TipPanel_Caption.text = Nls.Str("뽑기");
                Accessor.TipPanel_TipLabel.text = Nls.Str("뽑기를 통해 강력하게 희귀한 캐릭터를 모아보세요.");
                Accessor.TipPanel_Icon.spriteName = "DefeatInfo_Image_01";
                Accessor.TipPanel_Icon.width = 122;
                Accessor.TipPanel_Icon.height = 109;
                break;

            case 1:
                Accessor.TipPanel_Caption.text = Nls.Str("캐릭터 강화");
                Accessor.TipPanel_TipLabel.text = Nls.Str("공격력이 약하다면 강화로 레벨을 올리세요.");
                Accessor.TipPanel_Icon.spriteName = "Btn_01";
                Accessor.TipPanel_Icon.width = 98;
                Accessor.TipPanel_Icon.height = 104;
                break;

            case 2:
                Accessor.TipPanel_Caption.text = Nls.Str("전차 관리");
                Accessor.TipPanel_TipLabel.text = Nls.Str("딱 맞는 전차를 선택하셨나요? 강화도 잊지 마세요.");
                Accessor.TipPanel_Icon.spriteName = "DefeatInfo_Image_03";
                Accessor.TipPanel_Icon.width = 122;
                Accessor.TipPanel_Icon.height = 109;
                break;
        }
        Accessor.TipPanel_Icon.MakePixelPerfect();
    }

    /// <summary>
    /// Merges all Gold entries into one and all Medal entries into one, puts them first with gold
    /// before medal, and keeps all other goods in order. For example, Gold 1, Fame 1, Gold 5678
    /// becomes Gold 5679, Fame 1. If a merged total is zero, that entry is dropped.
    /// </summary>
    private static List<Goods> PackGoods(List<Goods> goodsList)
    {
        var returnList = new List<Goods>();
        int gold = 0;
        int medal = 0;

        foreach (Goods goods in goodsList)
        {
            switch (goods.Type)
            {
                case GoodsType.Gold:
                    gold += goods.Value;
                    break;

                case GoodsType.Medal:
                    medal += goods.Value;
                    break;

                default:
                    returnList.Add(goods);
                    break;
            }
        }

        if (medal != 0)
        {
            // Medal is inserted first, so the later gold insert lands ahead of it.
            returnList.Insert(0, Goods.Medal(medal));
        }

        if (gold != 0)
        {
            returnList.Insert(0, Goods.Gold(gold));
        }

        return returnList;
    }

    /// <summary>
    /// Waits one second, destroys each effect object that still exists and then empties the list.
    /// </summary>
    private IEnumerator ProcessDestroyRewardIconEffects(List<ParticleSystem> effects)
    {
        yield return _skipper.WaitForSeconds(this, 1f);

        foreach (ParticleSystem effect in effects)
        {
            if (effect != null)
            {
                Destroy(effect.gameObject);
            }
        }

        effects.Clear();
    }

    private IEnumerator ProcessWaitReturnButton()
    {
        Accessor.ReturnButtons.SetActive(true);

        var activeButtons = new List<UIButton>();
        TutorialSequenceId tutorialSequenceId = TutorialSequenceManager.GetNextTutorialSequenceId(G.Uc.User.MaxStage, G.Uc.User.Tutorial);
        // Try Again and Next Stage are offered only on a real Victory that did not clear the
        // region and has no tutorial sequence pending, and each only when its stage can be
        // entered. Other results counted as victories get just OK.
        if (G.GameContext.Result == GameResult.Victory)
        {
            activeButtons.Add(Accessor.ReturnButtons_OkButton);

            if (!G.GameContext.ResultStat.RegionClear && tutorialSequenceId == TutorialSequenceId.Invalid)
            {
                if (G.GameContext.StageDesc.IsEnterable(G.Uc, G.Uc.User.MaxStage, G.Uc.User.SuperiorMaxStage, true,
                    G.DeveloperMode))
                {
                    activeButtons.Add(Accessor.ReturnButtons_TryAgainButton);
                }

                if (G.GameContext.StageDesc.NextStage != null &&
                G.GameContext.StageDesc.NextStage.IsEnterable(G.Uc, G.Uc.User.MaxStage, G.Uc.User.SuperiorMaxStage, true,
                    G.DeveloperMode))
                {
                    activeButtons.Add(Accessor.ReturnButtons_NextStageButton);
                }
            }
        }
        else
        {
            activeButtons.Add(Accessor.ReturnButtons_OkButton);
        }

        // Each child of ReturnButtons that has a UIButton is shown only if it made the list.
        for (int i = 0; i < Accessor.ReturnButtons.transform.childCount; ++i)
        {
            UIButton button =
                Accessor.ReturnButtons.transform.GetChild(i).gameObject.GetComponent<UIButton>();
            if (button != null)
            {
                button.gameObject.SetActive(activeButtons.Contains(button));
            }
        }

        // Buttons are stacked 90 units apart in the order added: OK at 0, Try Again at 90, and
        // Next Stage at 90 or 180.
        float posY = 0f;
        foreach (UIButton button in activeButtons)
        {
            button.gameObject.transform.SetLocalPositionY(posY);
            posY += 90f;
        }

        Accessor.ReturnButtons_TryAgainButton.BindOnClick(OnTryAgainButtonClick);
        Accessor.ReturnButtons_NextStageButton.BindOnClick(OnNextStageButtonClick);
        Accessor.ReturnButtons_OkButton.BindOnClick(OnOkButtonClick);

        Accessor.ReturnButtons.SetActive(true);

        // Reset before polling. A click handler sets it, and the loop exits on the next frame.
        _selectedReturnMode = MainContext.ReturnModeType.None;
        while (_selectedReturnMode == MainContext.ReturnModeType.None)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Gacha always works. Tank and Raise are bound only when their tooltip check passes and are
    /// disabled otherwise. Try Again is shown only if the stage can be entered again.
    /// </summary>
    private IEnumerator ProcessWaitDefeatReturnButton()
    {
        Accessor.DefeatReturnButtons.SetActive(true);
        Accessor.DefeatReturnButtons_GachaButton.BindOnClick(a => _selectedReturnMode = MainContext.ReturnModeType.Gacha);

        if (Accessor.TankUnlockToolTip.GetComponent<UnlockToolTip>()
            .CheckEnterableOrSetToolTip(GameRule.Data.CanUserRaiseTank, GameRule.Data.TankRaiseRequiredStageId))
        {
            Accessor.DefeatReturnButtons_TankButton.BindOnClick(a => _selectedReturnMode = MainContext.ReturnModeType.Tank);
        }
        else
        {
            UiUtility.SetButtonEnable(Accessor.DefeatReturnButtons_TankButton.gameObject, false);
        }

        if (Accessor.RaiseUnlockToolTip.GetComponent<UnlockToolTip>()
            .CheckEnterableOrSetToolTip(GameRule.Data.CanUserRaise, GameRule.Data.RaiseRequiredStageId))
        {
            Accessor.DefeatReturnButtons_RaiseButton.BindOnClick(a => _selectedReturnMode = MainContext.ReturnModeType.Raise);
        }
        else
        {
            UiUtility.SetButtonEnable(Accessor.DefeatReturnButtons_RaiseButton.gameObject, false);
        }

        bool enabled = G.GameContext.StageDesc.IsEnterable(G.Uc, G.Uc.User.MaxStage, G.Uc.User.SuperiorMaxStage, true,
          G.DeveloperMode);
        Accessor.DefeatReturnButtons_TryAgainButton.gameObject.SetActive(enabled);

        Accessor.DefeatReturnButtons_TryAgainButton.BindOnClick(OnTryAgainButtonClick);
        Accessor.DefeatReturnButtons_OkButton.BindOnClick(OnOkButtonClick);

        _selectedReturnMode = MainContext.ReturnModeType.None;
        while (_selectedReturnMode == MainContext.ReturnModeType.None)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Retrying keeps the current stage in MainContext and sets the mode only after the entry
    /// checks pass.
    /// </summary>
    private void OnTryAgainButtonClick(GameObject go)
    {
        CheckStageEnterCondition(G.GameContext.StageId, () => _selectedReturnMode = MainContext.ReturnModeType.AdventureTeam);
    }

    /// <summary>
    /// On success, points MainContext at the next stage and its region before setting the mode.
    /// </summary>
    private void OnNextStageButtonClick(GameObject go)
    {
        Stage nextStage = Stage.Table[G.GameContext.StageId].NextStage;
        if (nextStage == null)
        {
            return;
        }

        CheckStageEnterCondition(nextStage.Id, () =>
            {
                G.MainContext.RegionId = nextStage.ParentRegion.Id;
                G.MainContext.StageId = nextStage.Id;
                _selectedReturnMode = MainContext.ReturnModeType.AdventureTeam;
            });
    }

    /// <summary>
    /// Picks where MainScene resumes. A rank up or region clear goes to the world view, event
    /// stages go to their region while the event is open, and all other stages go back to the stage
    /// view.
    /// </summary>
    private void OnOkButtonClick(GameObject go)
    {
        GameResultStat resultStat = G.GameContext.ResultStat;

        Stage nextStage = Stage.Table[G.GameContext.StageId].NextStage;
        if (resultStat.RankUp || resultStat.RegionClear)
        {
            _selectedReturnMode = MainContext.ReturnModeType.AdventureWorld;
            if (nextStage != null)
            {
                G.MainContext.RegionId = nextStage.ParentRegion.Id;
                G.MainContext.StageId = nextStage.Id;
            }

            // LastRankUp holds G.Uc.User.Rank when the user ranked up, otherwise null.
            // LastClearedRegionId holds the played stage's region when it was cleared.
            G.MainContext.LastRankUp = resultStat.RankUp ? (short?) G.Uc.User.Rank : null;
            G.MainContext.LastClearedRegionId = resultStat.RegionClear ? (int?)Stage.Table[G.GameContext.StageId].ParentRegion.Id : null;
        }
        else
        {
            Region region = Region.Table[G.GameContext.StageId.GetRegionId()];
            // An event stage returns to its region only while the event is still open; otherwise
            // it falls back to the world view.
            if (region.Type == RegionType.Event)
            {
                bool eventOpen = FestivalManager.Instance.EventRegionOpenContext.IsRegionOpen(G.Uc, region.Id);
                _selectedReturnMode = eventOpen ? MainContext.ReturnModeType.AdventureRegion : MainContext.ReturnModeType.AdventureWorld;
            }
            else
            {
                _selectedReturnMode = MainContext.ReturnModeType.AdventureStage;

                // MainContext moves to the next stage only after a real Victory on the user's
                // MaxStage.
                if (G.GameContext.Result == GameResult.Victory && G.GameContext.StageId == G.Uc.User.MaxStage && nextStage != null)
                {
                    G.MainContext.RegionId = nextStage.ParentRegion.Id;
                    G.MainContext.StageId = nextStage.Id;
                    G.MainContext.LastUnlockedStageId = G.GameContext.ResultStat.StageUnlocked ?
                        (int?)nextStage.Id : null;
                }
            }
        }
    }

    /// <summary>
    /// Checks stamina, then inventory space, then whether the region is open. A shortfall opens a
    /// purchase dialog: if it reports true, the whole check runs again from the top; if false,
    /// nothing is called and the return-button wait continues. onEnd runs only when every check
    /// passes.
    /// </summary>
    private void CheckStageEnterCondition(int stageId, Action onEnd)
    {
        var stage = Stage.Table[stageId];
        short staminaRequired = stage.GetRequiredStamina(G.GameContext.CoplayQuickBonus, stage.IsDiscountable(G.Uc, false));
        if (G.Uc.User.Stamina < staminaRequired)
        {
            PurchaseInductionDialog.Show(EidTable.ShopProduct.RefillStamina, r =>
            {
                if (r)
                {
                    CheckStageEnterCondition(stageId, onEnd);
                }
            });
            return;
        }

        if (!G.Uc.CheckInventorySize())
        {
            PurchaseInductionDialog.Show(EidTable.ShopProduct.InventorySize, r =>
            {
                if (r)
                {
                    CheckStageEnterCondition(stageId, onEnd);
                }
            });
            return;
        }

        if (stage.ParentRegion != null)
        {
            var region = stage.ParentRegion;

            bool valid = false;
            // Daily and SpecialQuest regions pass on their open day or when a festival opens them.
            // Event regions pass only while the event is open. All other region types pass.
            switch (region.Type)
            {
                case RegionType.Daily:
                case RegionType.SpecialQuest:
                    valid = region.IsOpenDay || FestivalManager.Instance.RegionOpenContext.IsRegionOpen(G.Uc, region.Id);
                    break;
                case RegionType.Event:
                    valid = FestivalManager.Instance.EventRegionOpenContext.IsRegionOpen(G.Uc, region.Id);
                    break;
                default:
                    valid = true;
                    break;
            }

            if (!valid)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("지역이 닫혀 있어서 재도전 할 수 없습니다."), Nls.Str("재도전"));
                return;
            }
        }

        onEnd();
    }

    /// <summary>
    /// Every path ends by sending the end-game request. The chosen friend reward is sent only when
    /// the dialog was shown for a coplay that is not a group coplay.
    /// </summary>
    private IEnumerator ProcessFriendReward()
    {
        // 유효하지 않은 함께하기 친구 uid일때, 함께하기를 하지 않았을때 예외 처리
        ResultCode requestState = FriendTaskProcessor.CheckSendRequest(G.GameContext.CoplayFriendUid, FriendRequestType.RecvGiftPoint);
        // FriendNotYou skips the dialog and sends the request with default values.
        if (requestState == ResultCode.FriendNotYou)
        {
            yield return StartCoroutine(SendEndGame());
            yield break;
        }

        bool rewardAvailable = IsVictory && G.GameContext.FriendRewardIndices != null && G.GameContext.FriendRewardIndices.Count > 0;
        // The dialog also appears for group coplay, even without reward indices.
        if (rewardAvailable || G.GameContext.CoplayType == CoplayType.Group)
        {
            UiDialogHandle dlg = G.UiManager.ShowModal(FriendRewardDialog, new ResultScene_FriendRewardDialog.Argument()
            {
                FriendUid = G.GameContext.CoplayFriendUid,
                FriendSecondaryItem = G.GameContext.CoplayFriendSecondaryItem,
                RewardIndices = G.GameContext.FriendRewardIndices,
                ShowGroupRequest = G.GameContext.CoplayType == CoplayType.Group,
            }, global::UiManager.ShowModalOption.BlackCurtain);

            yield return StartCoroutine(dlg.WaitForHide());

            // Group coplay sends the default values and ignores the dialog's return value.
            if (G.GameContext.CoplayType == CoplayType.Group)
            {
                yield return StartCoroutine(SendEndGame());
                yield break;
            }

            // ReturnValue is cast to RewardInfo here. Its index, special flag and comment are
            // passed to the server.
            var ret = (ResultScene_FriendRewardDialog.RewardInfo)dlg.ReturnValue;
            yield return StartCoroutine(SendEndGame(ret.SelectedRewardIndex, ret.IsSpecial, ret.Comment));
            if (ret.IsSpecial)
            {
                string friendName = G.UserDigestCache.Get(G.GameContext.CoplayFriendUid).Name;
                UiDialogHandle dlg2 = UiMessageBox.ShowMessageBox(Nls.Format("{0}님에게 특별 선물을 보냈습니다.", friendName), Nls.Str("선물 보내기"));
                yield return StartCoroutine(dlg2.WaitForHide());
            }
        }
        else
        {
            yield return StartCoroutine(SendEndGame());
        }
    }

    /// <summary>
    /// Shown only for a real Victory with stage rewards. All rewards appear in one dialog, which is
    /// waited on.
    /// </summary>
    private IEnumerator ProcessShowStageReward()
    {
        if (G.GameContext.Result == GameResult.Victory &&
            G.GameContext.StageRewards != null && G.GameContext.StageRewards.Count > 0)
        {
            UiDialogHandle dlg = G.UiManager.ShowModalRoot<ProductMessageBox>(new ProductMessageBox.Argument()
            {
                Items = G.GameContext.StageRewards,
                Caption = Nls.Str("스테이지 클리어 보상"),
                Message = Nls.Str("스테이지 최초 클리어 보상으로 다음 보상을 획득하였습니다."),
            }, global::UiManager.ShowModalOption.BlackCurtain);
            yield return StartCoroutine(dlg.WaitForHide());
        }
    }

    /// <summary>
    /// Shows one best-record dialog for each max-score reward, labelled with the score threshold it
    /// belongs to.
    /// </summary>
    private IEnumerator ProcessShowRegionMaxScoreRewards()
    {
        if (G.GameContext.RegionMaxScoreRewards != null && G.GameContext.RegionMaxScoreRewards.Count > 0)
        {
            foreach (int a in GameRule.Data.EventRegionMaxScoreRewardScores)
            {
                Debug.Log(a);
            }

            // If the region has no stored score, TryGetValue leaves maxScore at 0.
            int maxScore;
            G.Uc.RegionMaxScores.TryGetValue(G.GameContext.StageDesc.ParentRegion.Id, out maxScore);

            // Counts thresholds from the start up to the first one above maxScore, then steps back
            // by the reward count so the rewards line up with the highest thresholds reached.
            // Example: thresholds 100, 200, 300, maxScore 250 and two rewards give a count of 2
            // and a start index of 0, so the dialogs are labelled 100 and 200.
            int rewardStartIndex = 0;
            foreach (int score in GameRule.Data.EventRegionMaxScoreRewardScores)
            {
                if (score > maxScore) break;
                rewardStartIndex++;
            }
            rewardStartIndex -= G.GameContext.RegionMaxScoreRewards.Count;

            // Each dialog must close before the next one opens.
            for (int i = 0; i < G.GameContext.RegionMaxScoreRewards.Count; ++i)
            {
                UiDialogHandle rewardDlg = G.UiManager.ShowModalRoot<BestRecordRewardDialog>(new BestRecordRewardDialog.Argument()
                {
                    Title = Nls.Str("최고 기록 달성"),
                    Rewards = new Goods[]{G.GameContext.RegionMaxScoreRewards[i]},
                    Description = Nls.Str("최고 기록을 달성하여 보상을 획득하였습니다."),
                    Record = Nls.Format("{0}점", GameRule.Data.EventRegionMaxScoreRewardScores[rewardStartIndex + i]),
                }, global::UiManager.ShowModalOption.BlackCurtain);
                yield return StartCoroutine(rewardDlg.WaitForHide());
            }
        }
	}

    /// <summary>
    /// Called with the defaults (-1, false, empty comment) on every path where no friend reward was
    /// picked. Does nothing when G.Comm is null.
    /// </summary>
    private IEnumerator SendEndGame(int selectedRewardIndex = -1, bool isSpecial = false, string comment = "")
    {
        if (G.Comm != null)
        {
            Communicator.Call call = new Communicator.Call(
                new PqEndGame
                {
                    FriendRewardIndex = selectedRewardIndex, IsSpecial = isSpecial, Comment = comment,
                });
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        }
    }

    /// <summary>
    /// Waits one frame, then kills every HOTween tween, hands the chosen mode to MainContext and
    /// loads MainScene.
    /// </summary>
    private IEnumerator FlushAndGoMain()
    {
        yield return null;

        HOTween.Kill();

        G.MainContext.ReturnMode = _selectedReturnMode;
        Application.LoadLevel("MainScene");
    }

    /// <summary>
    /// Puts the skipper into skip mode. ProcessShow and ProcessShowUserExpGain turn skip mode off
    /// again with StopSkip.
    /// </summary>
    public void OnTouchToSkipClick()
    {
        _skipper.StartSkip();
    }

    /// <summary>
    /// Toggles the colliders of the character slots inside reward slots, which decides whether
    /// those slots react to touch. Reward slots without a character slot are skipped.
    /// </summary>
    private void SetRewardSlotTouchEnable(bool enable)
    {
        foreach (RewardTemplateAccessor accessor in Accessor.Rewards.GetComponentsInChildren<RewardTemplateAccessor>())
        {
            CharacterSlot slot = accessor.ProductSlot.CharacterSlot;
            if (slot != null)
            {
                BoxCollider boxCollider = slot.GetComponent<BoxCollider>();
                boxCollider.enabled = enable;
            }
        }
    }
}
