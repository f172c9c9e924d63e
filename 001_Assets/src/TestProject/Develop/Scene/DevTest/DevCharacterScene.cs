/*
 * Developer scene for previewing a character's front and back Spine models. The load button checks
 * the typed id by loading its front model, then reloads both models and fills each animation
 * popup. The loaded id is kept in _characterId and in PlayerPrefs, so the next Start puts it back
 * into the input. Popup changes switch the animation that is playing. The play-back handler builds
 * a five-member GameContext in character tool mode and moves to GameScene.
 */
using System.Collections;
using Core.Utility;
using UnityEngine;

public class DevCharacterScene : SceneObject
{
    public UIInput CharacterIdInput;
    public UISpine CharacterFront;
    public UISpine CharacterBack;
    public UIPopupList CharacterAniListFront;
    public UIPopupList CharacterAniListBack;

    /// <summary>
    /// Zero means nothing is loaded yet; it is set only after both model loads have finished.
    /// </summary>
    private int _characterId;

    protected void Awake()
    {
        OnActive();
        OfflineHelper.Init();
    }

    protected void Start()
    {
        OnStart();

        /**
         * 가장 나중에 불러온 캐릭터 ID 있으면 입력
         */
        int recentId = PlayerPrefs.GetInt("DevCharacter_LastId");
        // GetInt returns 0 when the key is missing, so 0 also means no id has been stored.
        if (recentId != 0)
        {
            CharacterIdInput.value = recentId.ToString();
        }
    }

    protected void Update()
    {
        OnUpdate();
    }

    private void LoadCharacter(int id)
    {
        StartCoroutine(ProcessLoadCharacter(id));
    }

    /// <summary>
    /// Both previews and both popups are cleared first, so a side whose model is missing shows
    /// empty rather than the previous character. The front and back loads run one after the other,
    /// and a null result only skips that side.
    /// </summary>
    private IEnumerator ProcessLoadCharacter(int id)
    {
        /**
         * 클리어
         */
        CharacterFront.Clear();
        CharacterBack.Clear();
        CharacterAniListFront.items.Clear();
        CharacterAniListBack.items.Clear();

        /**
         * 앞모습
         */
        ResourceRequest<SkeletonDataAsset> argFront = new ResourceRequest<SkeletonDataAsset> {Id = id};
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(argFront));
        SkeletonDataAsset front = argFront.Result;
        if (front != null)
        {
            CharacterFront.SetData(front);
            CharacterFront.loop = true;

            Spine.SkeletonData spineData = front.GetSkeletonData(true);

            foreach (Spine.Animation ani in spineData.Animations)
            {
                CharacterAniListFront.items.Add(ani.Name);
            }

            // The default animation prefers Idle, then Move; if neither exists, the popup value is
            // left unchanged.
            if (spineData.FindAnimation("Idle") != null)
            {
                CharacterAniListFront.value = "Idle";
            }
            else if (spineData.FindAnimation("Move") != null)
            {
                CharacterAniListFront.value = "Move";
            }
        }

        /**
         * 뒷모습
         */
        ResourceRequest<SkeletonDataAsset> argBack = new ResourceRequest<SkeletonDataAsset> { Id = id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterBackModel(argBack));
        SkeletonDataAsset back = argBack.Result;
        if (back != null)
        {
            CharacterBack.SetData(back);
            CharacterBack.loop = true;

            Spine.SkeletonData spineData = back.GetSkeletonData(true);

            foreach (Spine.Animation ani in spineData.Animations)
            {
                CharacterAniListBack.items.Add(ani.Name);
            }

            if (spineData.FindAnimation("Idle") != null)
            {
                CharacterAniListBack.value = "Idle";
            }
            else if (spineData.FindAnimation("Move") != null)
            {
                CharacterAniListBack.value = "Move";
            }
        }

        // Set only at the end, so OnPlayBackChanged refuses until the whole load coroutine has
        // completed.
        _characterId = id;
    }

    public void OnLoadButtonClick()
    {
        StartCoroutine(ProcessLoadButtonClick());
    }

    private IEnumerator ProcessLoadButtonClick()
    {
        // int.Parse throws on empty or non-numeric input, which ends the coroutine before anything
        // is loaded or saved.
        int characterId = int.Parse(CharacterIdInput.value.Trim());
        ResourceRequest<SkeletonDataAsset> arg = new ResourceRequest<SkeletonDataAsset> {Id = characterId};
        // The front model is loaded here only to check that the id exists; LoadCharacter then
        // loads it again along with the back model.
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(arg));
        SkeletonDataAsset data = arg.Result;
        if (data == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("입력한 ID 에 해당하는 캐릭터 모델을 찾을 수 없습니다"), Nls.Str("오류"), null);
            yield break;
        }

        LoadCharacter(characterId);
        // Saved as soon as the load coroutine is started, not after it finishes.
        PlayerPrefs.SetInt("DevCharacter_LastId", characterId);
    }

    public void OnPlayBackChanged()
    {
        if (_characterId == 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("캐릭터를 먼저 로드하세요."), Nls.Str("오류"), null);
            return;
        }

        // Builds a monster id from the data part of the loaded id under the Monster category, so
        // one typed id can be tested as a character, a monster or both.
        var monsterId = GameCommon.Data.EidHelper.MakeId(GameCommon.Data.EidHelper.Category.Monster, GameCommon.Data.EidHelper.GetData(_characterId));
        var character = GameCommon.Data.Character.Table.TryGet(_characterId);
        var monster = GameCommon.Data.Monster.Table.TryGet(monsterId);

        if (character == null && monster == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("해당 ID 와 일치하는 캐릭터 또는 몬스터가 존재하지 않습니다."), Nls.Str("오류"), null);
            return;
        }

        OfflineHelper.Init();

        GameContext context = new GameContext();
        context.StageId = GameCommon.Data.EidTable.Stage.FirstStage;
        context.DevCharacterToolMode = true;
        // Zero when no monster matches the derived id.
        context.DevCharacterToolMonsterOverrideId = monster?.Id ?? 0;
        context.Members = new GameContext.Member[5];
        for (int i = 0; i < 5; ++i)
        {
            // Each of the five slots gets the same member. If the id matches only a monster, the
            // slots use the fixed character id 10090231 with skill 0.
            context.Members[i] = new GameContext.Member
            {
                CharacterId = character != null ? _characterId : 10090231,
                Level = 1,
                SkillId = character?.ActiveSkillId ?? 0,
                PowerLevel = 0,
            };
        }

        G.GameContext = context;
        Application.LoadLevel("GameScene");
    }

    public void OnCharacterAniListFrontChanged()
    {
        // The state check skips the change while the Spine component has no data yet, for example
        // before the first load.
        if (CharacterFront != null && CharacterFront.state != null)
            CharacterFront.animationName = CharacterAniListFront.value;
    }

    public void OnCharacterAniListBackChanged()
    {
        if (CharacterBack != null && CharacterBack.state != null)
            CharacterBack.animationName = CharacterAniListBack.value;
    }
}
