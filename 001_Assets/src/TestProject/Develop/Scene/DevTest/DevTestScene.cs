/*
 * Developer test scene that builds a GameContext from toggles and inputs and then loads GameScene.
 * The static StageList and SkillList outlive scene loads. Whenever Awake finds entries queued, it
 * moves the next stage or skill into the existing G.GameContext and loads GameScene again, so a
 * run over all stages or skills advances one entry per visit. Loop mode refills the stage queue
 * once it empties. Effect toggle choices are also kept in a static array so they reappear on the
 * next visit.
 */
using System;
using GameCommon.Data;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/**
 * 개발자 테스트 모드 씬
 */
public class DevTestScene : SceneObject
{
    public UIToggle AllStageCheck;
    public UIToggle LoopStageCheck;
    public UIToggle HideRenderCheck;
    public UIToggle HideEffectCheck;
    public UIToggle SkillTestCheck;
    public UIToggle AllSkillCheck;
    public UIToggle FasterGameCheck;
    public UIToggle HideBackgroundCheck;
    public UIToggle DisableCollisionCheck;
    public UIInput StageInput;
    public UIInput MonsterTimeInput;
    public UIInput SkillInput;
    public UISprite StartButton;
    public UIToggle[] EffectCategory;

    /// <summary>
    /// Static so the queued ids survive Application.LoadLevel, which replaces this scene's objects.
    /// </summary>
    private static readonly List<int> StageList = new List<int>();
    private static readonly List<int> SkillList = new List<int>();
    /// <summary>
    /// Holds five entries; Start and OnStartClicked index it by EffectCategory position.
    /// </summary>
    private static readonly bool[] EffectCategoryValue = { true, true, true, true, true };
    private static bool _loopStage = false;

    protected void Awake()
    {
        OnActive();
        OfflineHelper.Init();

        Application.targetFrameRate = -1;
        // Turns off vsync so the frame rate is not tied to the display refresh.
        QualitySettings.vSyncCount = 0;

        G.DeveloperMode = true;

        /**
         * 마지막에 실행한 스테이지, 스킬 ID 로 초기화
         */
        if (PlayerPrefs.HasKey("DevTestStage"))
        {
            StageInput.value = PlayerPrefs.GetString("DevTestStage");
        }

        if (PlayerPrefs.HasKey("DevTestMonsterTime"))
        {
            MonsterTimeInput.value = PlayerPrefs.GetString("DevTestMonsterTime");
        }

        if (PlayerPrefs.HasKey("DevTestSkill"))
        {
            SkillInput.value = PlayerPrefs.GetString("DevTestSkill");
        }

        /**
         * 씬을 새로고침하지 않고 스테이지, 스킬 ID 를 바꾸기 위한 코드
         */
        bool reload = false;

        // Reuses the G.GameContext left by the earlier OnStartClicked, changing only its stage.
        if (StageList.Any())
        {
            G.GameContext.StageId = StageList.First();
            StageList.RemoveAt(0);

            // When the last queued stage has been taken and loop mode is on, every stage id below
            // 209901 is queued again, so the cycle starts over on the following visit.
            if (!StageList.Any() && _loopStage)
            {
                foreach (Stage s in Stage.Table.Values.Where(s => s.Id < 209901))
                {
                    StageList.Add(s.Id);
                }
            }

            reload = true;
        }

        // With loop mode on, the scene always goes straight back to GameScene, even when nothing
        // is queued.
        if (_loopStage)
        {
            reload = true;
        }

        // Each visit gives the next queued skill to every party member.
        if (SkillList.Any())
        {
            int skillId = SkillList.First();
            SkillList.RemoveAt(0);
            foreach (GameContext.Member m in G.GameContext.Members)
            {
                m.SkillId = skillId;
            }

            reload = true;
        }

        if (reload)
        {
            Application.LoadLevel("GameScene");
        }

        Utility.BindOnClick(StartButton.gameObject, OnStartClicked);
    }

    protected void Start()
    {
        OnStart();

        foreach (UIToggle toggle in EffectCategory)
        {
            toggle.value = true;
        }

        // Restores the effect toggles from the static array, so the choices from the last start
        // show again.
        for (int i = 0; i < EffectCategory.Length; ++i)
        {
            EffectCategory[i].value = EffectCategoryValue[i];
        }
    }

    protected void Update()
    {
        OnUpdate();
    }

    private void OnStartClicked(GameObject go)
    {
        // Must run first, because the lines below write into the G.GameContext it creates.
        PrepareGameContext();

        /**
         * 시작 스테이지
         */
        if (AllStageCheck.value)
        {
            // Queues every stage id below 209901 in table order and starts with the first one;
            // Awake takes the rest on later visits. If no stage matches, First throws.
            foreach (Stage stage in Stage.Table.Values.Where(s => s.Id < 209901))
            {
                StageList.Add(stage.Id);
            }

            G.GameContext.StageId = StageList.First();
            StageList.RemoveAt(0);
        }
        else
        {
            // Convert.ToInt32 throws on non-numeric text, and in that case the value is not saved.
            G.GameContext.StageId = Convert.ToInt32(StageInput.value);

            /**
             * 마지막에 실행한 스테이지 ID 로 만든다
             */
            PlayerPrefs.SetString("DevTestStage", StageInput.value);
        }

        // Kept static so Awake can still read it after GameScene has been loaded.
        _loopStage = LoopStageCheck.value;

        if (SkillTestCheck.value)
        {
            int skillId;
            if (AllSkillCheck.value)
            {
                // Works like the stage queue: every active skill id below 110133 is queued, and
                // the first one is used now.
                foreach (ActiveSkill skill in ActiveSkill.Table.Values.Where(s => s.Id < 110133))
                {
                    SkillList.Add(skill.Id);
                }

                skillId = SkillList.First();
                SkillList.RemoveAt(0);
            }
            else
            {
                skillId = Convert.ToInt32(SkillInput.value);
                PlayerPrefs.SetString("DevTestSkill", SkillInput.value);
            }

            foreach (GameContext.Member m in G.GameContext.Members)
            {
                m.SkillId = skillId;
            }

            G.GameContext.DevTestMode.UseSkill = true;
        }

        for (int i = 0; i < EffectCategory.Length; ++i)
        {
            // Hide-effects switches every category off, and that result is saved too, so the next
            // visit shows all toggles off.
            EffectCategoryValue[i] = !HideEffectCheck.value && EffectCategory[i].value;
        }

        // 파티클 효과 필터링
        int spawnFlag = 0;
        for (int i = 0; i < EffectCategory.Length; ++i)
        {
            if (EffectCategoryValue[i])
            {
                // Category i sets bit i; for example, with only categories 0 and 2 on, the flag is
                // 1 | 4 = 5.
                spawnFlag |= (1 << i);
            }
        }
        ParticleUtil.SpawnFlag = spawnFlag;

        /**
         * 마지막에 실행한 몬스터 시간 으로 만든다
         */
        PlayerPrefs.SetString("DevTestMonsterTime", MonsterTimeInput.value);

        G.Logger.Info("개발 테스트 모드를 시작했습니다");
        Application.LoadLevel("GameScene");
    }

    private void PrepareGameContext()
    {
        GameContext context = new GameContext();
        // Convert.ToSingle throws on empty or non-numeric monster time input, so the start is
        // aborted before any scene load.
        context.DevTestMode = new GameContext.DevPerformanceTest
        {
            MonsterLifeTime = Convert.ToSingle(MonsterTimeInput.value),
            HideRender = HideRenderCheck.value,
            FasterGame = FasterGameCheck.value,
            HideBackground = HideBackgroundCheck.value,
            DisableCollision = DisableCollisionCheck.value,
        };
        // Default party of five fixed character ids; the fifth member has no inventory item id.
        context.Members = new[]
        {
            new GameContext.Member {CharacterId = 10006422, Level = 1, InventoryItemId = 1},
            new GameContext.Member {CharacterId = 10007322, Level = 1, InventoryItemId = 1},
            new GameContext.Member {CharacterId = 10006221, Level = 1, InventoryItemId = 1},
            new GameContext.Member {CharacterId = 10000821, Level = 1, InventoryItemId = 1},
            new GameContext.Member {CharacterId = 10005522, Level = 1},
        };
        context.TankId = GameRule.Data.TankInitial;
        G.GameContext = context;

        /**
         * 테스트에서 사용할 파티의 index
         * G.GameContext.Members 또는 G.GameContext.EndlessModeTeams[0] 의 index 에 해당한다
         */
        TestMember[] testMembers = TestPartyDescriptor.TestMembersList?.ElementAtOrDefault(3);
        if (testMembers != null)
        {
            /**
             * 일반 모드
             */
            for (int i = 0; i < testMembers.Length; ++i)
            {
                // Overwrites the default party slot by slot, so slots past testMembers.Length keep
                // the defaults. Index 4 gets no inventory item, as in the default party.
                G.GameContext.Members[i] = new GameContext.Member
                {
                    CharacterId = testMembers[i].CharacterId,
                    Level = testMembers[i].Level,
                    PowerLevel = testMembers[i].PowerLevel,
                    InventoryItemId = i == 4 ? 0 : 1,
                    SkillId = testMembers[i].SkillId,
                };
            }
            /**
             * 무한 모드
             */
            G.GameContext.EndlessModeTeams = new List<GameContext.Team>()
            {
                new GameContext.Team
                {
                    // Endless mode gets one team, with id 1, holding the same members as the
                    // normal party.
                    TeamId = 1,
                    Members = new GameContext.Member[5],
                },
            };
            for (int i = 0; i < testMembers.Length; ++i)
            {
                G.GameContext.EndlessModeTeams[0][i] = new GameContext.Member
                {
                    CharacterId = testMembers[i].CharacterId,
                    Level = testMembers[i].Level,
                    PowerLevel = testMembers[i].PowerLevel,
                    InventoryItemId = i == 4 ? 0 : 1,
                    SkillId = testMembers[i].SkillId,
                };
            }
            // Fills the remaining endless slots with empty members, whereas the normal party keeps
            // its defaults there.
            for (int i = testMembers.Length; i < 5; ++i)
            {
                G.GameContext.EndlessModeTeams[0][i] = new GameContext.Member();
            }
        }
    }
}
