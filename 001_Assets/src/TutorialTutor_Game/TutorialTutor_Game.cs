/*
 * Drives the in-game tutorials. PrepareIntro builds a fixed user and game context for the intro
 * stage. DoTutorialSequence adds the component for the requested sequence, runs its StartTutorial
 * with this object and destroys it, then releases the toolkit and clears the tutorial id.
 * Sequences pause and resume play by pinning Time.timeScale through StopGame and StartGame, which
 * share the _isPlayGame flag. They wait on waves, skill use and buff-item drops reported by the
 * GameController set in SetGameController.
 */
using System;
using System.Collections;
using GameCommon;
using GameCommon.Model;
using GameCommon.Data;
using UnityEngine;

public class TutorialTutor_Game : TutorialTutor
{
    #region Camera and Clear, Info

    public GameScene GameScene;
    public Camera NearCamera;
    public UIButton SkipButton;
	public TutorialHand TutorialHand;
    public TutorialHand TutorialSubHand;
    public GameObject TouchArea;
    public TutorialIndicator[] TutorialArrowIndicators;
    public UITexture AllFade;

    public GameObject WaveCount;
    public GameObject WaveMonsterCount;
    public GameObject HpIndicator;

    public GameObject[] SkillButtons;
    public GameObject[] MenuButtons;
    public GameObject AutoPlayButton;

    #endregion

    #region Using Game
    public GameController GameController;
    public TutorialGameControlListner GameControlListener;

    /// <summary>
    /// Cleared by StopGame on entry and set by StartGame; the StopGame loop exits on the first
    /// frame it sees it set.
    /// </summary>
    bool _isPlayGame;
    /// <summary>
    /// Must run before the waits that read GameController or GameControlListener. Each call adds a
    /// new listener to the given controller.
    /// </summary>
    public void SetGameController(GameController gameController)
    {
        GameController = gameController;

        GameControlListener = new TutorialGameControlListner();
        GameController.AddListener(GameControlListener);
    }

    #endregion Using Game

    #region Tutorial Contents

    BuffItemDrop _dropBuffItem;

    #endregion Contents

    #region Tutorial Start

    public void PrepareIntro()
    {
        PrepareGameContext();

        if (BuildSetting.IsPublicTarget == false &&
            BuildSetting.Target != "Beta" && BuildSetting.Target != "Alpha")
        {
            SkipButton.gameObject.SetActive(true);
        }
        else
        {
            SkipButton.gameObject.SetActive(false);
        }
    }

    void PrepareGameContext()
    {
        // Replaces the global user and game contexts with fixed intro values, so any previously
        // loaded ones are dropped.
        G.Uc = new TrackableUserContext
        {
            User = new TrackableUserData
            {
                Permission = UserPermission.Public, 
                Rank = 5, 
                VipLevel = 1, 
                Stamina = 30, 
                Fame = 100, 
                Gold = 1000, 
                RubyEvent = 10, 
                RubyCash = 0,
                MainTankId = GameRule.Data.TankInitial, 
                MaxStage = EidTable.Stage.IntroStage, 
                MainStage = EidTable.Stage.IntroStage, 
                MainItemId = 1, 
                InventoryExtraSize = 20, 
            },
            Items = new TrackableData.TrackableDictionary<int, GameCommon.Model.UserItem>(), 
            Teams = new TrackableData.TrackableDictionary<byte, UserTeam>(),
            Tanks = new TrackableData.TrackableDictionary<int, UserTank>(),
            Cards = new TrackableData.TrackableDictionary<byte, long>(),
			ShopProductBuyCounts = new TrackableData.TrackableDictionary<short, short>()
        };
        // The starting tank is registered by hand. The two items granted next carry the same ids
        // that fill member slots 0 and 1 below.
        G.Uc.Tanks.Add(new System.Collections.Generic.KeyValuePair<int, GameCommon.Model.UserTank>(GameCommon.Data.GameRule.Data.TankInitial, new GameCommon.Model.UserTank(0, 0)));

        G.Uc.GainItem(10010733, 1);
        G.Uc.GainItem(10010723, 1);

        G.GameContext = new GameContext
        {
            TutorialSequenceId = TutorialSequenceId.IntroGame,
            StageId = EidTable.Stage.IntroStage,
            TankId = GameRule.Data.TankInitial,
            Members = new GameContext.Member[5],
        };
		int[] baseIds = {10010733, 10010723};
		// Slots 0 and 1 get the two characters with their active skills. Slots 2 to 4 get
		// CharacterId 0 with no skill set, so all five entries are non-null.
		for (var i = 0; i < 2; i++) {
			var CharId = baseIds[i];
			var @char = Character.Table[CharId];
			G.GameContext.Members[i] = new GameContext.Member    // CreateBaseMemberContext
			{
				CharacterId = CharId, 
				Level = 1,
				SkillId = @char.ActiveSkillId, 
				PowerLevel = 0,
			}; 
		}

        for (var i = 2; i < 5; i++)
        {
            G.GameContext.Members[i] = new GameContext.Member    // CreateBaseMemberContext
            {
                CharacterId = 0, 
                Level = 1,
                PowerLevel = 0,
            };
        }
    }

    protected override IEnumerator DoTutorialSequence(TutorialSequenceId tutorialSequenceId)
    {
        TutorialTutor_Game_Base sequence = null;
        switch (tutorialSequenceId)
        {
            case TutorialSequenceId.IntroGame:
                sequence = gameObject.AddComponent<TutorialTutor_Game_Intro>();
                break;
            case TutorialSequenceId.AutoPlay:
                sequence = gameObject.AddComponent<TutorialTutor_Game_AutoPlay>();
                break;
            default:
                _logger.ErrorFormat("Not Implementation Scene: {0}", tutorialSequenceId);
                break;
        }

        // An unknown id only logs an error and goes straight to EndTutorialSequence, which runs in
        // every case.
        if (sequence != null)
        {
            _logger.InfoFormat("{0}.StartTutorial", sequence.GetType().Name);
            yield return StartCoroutine(sequence.StartTutorial(this));
            Destroy(sequence);
        }

        yield return StartCoroutine(EndTutorialSequence());
    }

    public IEnumerator EndTutorialSequence()
    {
        yield return StartCoroutine(Toolkit.Release());
        G.MainContext.TutorialSequenceId = TutorialSequenceId.None;
        _logger.Info("EndTutorialSequence");
    }

    /// <summary>
    /// Both skip handlers set Time.timeScale back to 1 before loading CreateScene, since StopGame
    /// may have left it at 0. This one clears the tutorial id to None; the other sets it to Start.
    /// </summary>
    public void OnDevTutorialSkipButtonClick()
    {
        Time.timeScale = 1.0f;
        G.MainContext.TutorialSequenceId = TutorialSequenceId.None;
        Application.LoadLevel("CreateScene");
    }

    public void OnTutorialSkipButtonClick()
    {
        Time.timeScale = 1.0f;
        G.MainContext.TutorialSequenceId = TutorialSequenceId.Start;
        Application.LoadLevel("CreateScene");
    }

    #endregion

    #region スキル使用
    /// <summary>
    /// Pins Time.timeScale at 0 and re-sets it every frame, so a change made elsewhere lasts at
    /// most one frame, until StartGame sets _isPlayGame. Callers that start this without yielding
    /// keep running while play is frozen.
    /// </summary>
    public IEnumerator StopGame()
    {
        _isPlayGame = false;
        
        Time.timeScale = 0.0f;

        Toolkit.Veil.gameObject.SetActive(true);

        while(true)
        {
            if (_isPlayGame)
            {
                break;
            }

            Time.timeScale = 0.0f;
            yield return null;
        }
    }

    public void StartGame()
    {
        // Time resumes and the overlays hide before _isPlayGame is set, and the StopGame loop
        // exits on its next frame.
        Time.timeScale = 1.0f;

        Toolkit.HideMessage();
        Toolkit.HideVeil();
        Toolkit.HideIndicator();

        Toolkit.Veil.gameObject.SetActive(false);

        _isPlayGame = true;
    }

    public IEnumerator StartGameForWait(float time)
    {
        StartGame();
        
        // Scaled time is now 1, so a time of 2 gives 2 s of play. StopGame is started but not
        // awaited, so this returns right after it freezes the game again.
        yield return new WaitForSeconds(time);

        StartCoroutine(StopGame());
    }

    #endregion

    #region Waiting

    public IEnumerator WaitWaveChanged(int waveNumber)
    {
        // Compares the HUD wave label's text with the number as a string, so 3 ends the wait once
        // the label reads "3".
        string wave = waveNumber.ToString();
        while (true)
        {
            if (GameScene.WaveInfo.CurrentWaveLabel.text == wave)
            {
                break;
            }
            yield return null;
        }
    }

    public IEnumerator ProcessWaitForWave(int wave)
    {
        // CurrentWaveIndex is zero-based, so wave 3 waits for index 2.
        while (GameController.WaveManager.CurrentWaveIndex != wave-1)
        {
            yield return null;
        }
    }

    // BuffItemDrop
    public IEnumerator DropBuffItem(string name)
    {
        // Only the first despawn after this reset spawns an item, because the handler checks the
        // shared field. The coroutine returns once the field is set.
        _dropBuffItem = null;

        GameController.WaveManager.OnMonsterDespawnedEvent += 
                (GameMonster monster) =>
                {
                    if (_dropBuffItem == null)
                    {
                        _dropBuffItem = BuffItemDrop.Spawn(GameController, name, monster.Position, 0.0f, false);
                    }
                };

        // 드랍 된 아이템 끝까지 기다렸다가 할 것.
        while (_dropBuffItem == null)
        {
            yield return null;
        }
    }

    public IEnumerator DropBuffItemWithVeil(string buffItemName, Vector2 size)
    {
        // Each despawn that fires the handler spawns an item into this local. The handler is
        // detached on the frame after the first drop is seen.
        BuffItemDrop dropBuffItem = null;
        var despawnDelegate = new WaveManager.MonsterSpawnDelegate(
            (GameMonster monster) =>
            {
                dropBuffItem = BuffItemDrop.Spawn(GameController, buffItemName, monster.Position, 0.0f, false);
            });

        GameController.WaveManager.OnMonsterDespawnedEvent += despawnDelegate;

        
        while (dropBuffItem == null)
        {
            yield return null;
        }

		GameController.WaveManager.OnMonsterDespawnedEvent -= despawnDelegate;

        // 드랍 된 아이템 끝까지 기다렸다가 할 것.
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(1.0f));

        // 아이템이 다 드랍된 이후에 멈춰야 한다.
        StartCoroutine(StopGame());

        // Maps the item from NearCamera world space to viewport, then to UI camera world space
        // with z cleared, then into toolkit-local space. The circular hole of the given size is
        // centred there; for example, uiPos (100, 50) with size (80, 80) gives Rect(60, 10, 80,
        // 80).
        Vector3 itemViewportPos = NearCamera.WorldToViewportPoint(dropBuffItem.transform.position);
        Vector3 uiPos = UICamera.mainCamera.ViewportToWorldPoint(itemViewportPos);
        uiPos.z = 0.0f;
        uiPos = Toolkit.transform.worldToLocalMatrix.MultiplyPoint3x4(uiPos);

        yield return StartCoroutine(Toolkit.StartVeil(new Rect(uiPos.x - size.x * 0.5f, uiPos.y - size.y * 0.5f, size.x, size.y),
            TutorialVeil.HoleType.Circle));
    }

    

    public IEnumerator WaitForSkillUse()
    {
        // Takes a snapshot of the listener's count and ends on any change, so a skill used before
        // the call does not count.
        var skillUseCount = GameControlListener.SkillUseCount;
        _logger.InfoFormat("WaitForSkillUse (count={0})", skillUseCount);

        while (true)
        {
            if (GameControlListener.SkillUseCount != skillUseCount)
            {
                break;   
            }
            yield return null;
        }
        _logger.Info("WaitForSkillUse done");
    }

    #endregion

    #region Convert

    public Vector3 GetUiPosFromWorldPos(Vector3 pos)
    {
        // Maps through GameController.MainCamera and the UI camera, ending in the UI camera's
        // local space rather than the toolkit's space used by DropBuffItemWithVeil.
        Vector3 viewportPos = GameController.MainCamera.WorldToViewportPoint(pos);
        Vector3 uiPos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
        Vector4 localPos = UICamera.mainCamera.transform.worldToLocalMatrix.MultiplyPoint3x4(uiPos);
        return (Vector3)localPos;
    }

    #endregion
}
