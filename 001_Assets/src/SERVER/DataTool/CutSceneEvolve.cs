/*
 * Plays a character evolution cut scene. It loads the picked character, its evolution materials
 * and the evolved target as Spine models, then lets a legacy Animation drive the timing. The
 * coroutine watches marker GameObjects that the animation switches on: each material's smile
 * marker starts that material's Victory pose, EvolveDone reveals the evolved model, and the
 * PlaySound markers are polled every frame by UpdateSound. A background click sets a skip flag.
 * The flag seeks the animation forward and releases the marker waits. The coroutine finishes once
 * the character info panel is active and the user has confirmed.
 */
using UnityEngine;
using System.Collections;
using GameCommon.Data;
using TemplateTable;

public class CutSceneEvolve : CutSceneObject {

    /// <summary>
    /// Fallback id used when the cut scene argument carries no data. In that case the level is 1,
    /// the power is 0 and the awakening data is 0.
    /// </summary>
    public int CharacterId;
    public string SoundForEvolveStart;
    public string SoundForAcquiredCharacter;
    public string SoundForNewlyAcquiredCharacter;
    public CutSceneEvolveAccessor Accessor;

    private FastSpine _pickedCharacterSpine;
    private FastSpine _evolvedCharacterSpine;
    private Animation _controlAnimation;
    private CutSceneCharacterInfo _characterInfo;
    private bool _isNewlyAcquired;
    private bool _skipAnimationRequested;
    private bool _hasPlayedEvolveStartSound;
    private bool _hasPlayedAcquiredSound;
    private bool _hasPlayedNewlyAcquiredSound;
    private bool _hasStoppedEvolveStartSound;
    /// <summary>
    /// Slot i pairs with EvolutionMaterialIds[i] and with the First, Second and Third objects in
    /// the accessor.
    /// </summary>
    private readonly FastSpine[] _materialSpines = new FastSpine[3];
    private readonly GameObject[] _materialSmiles = new GameObject[3];

    public class Argument {
        public int CharacterId;
        public short CharacterLevel;
        public short PowerLevel;
        public int AwakeningData;
    }

    /// <summary>
    /// Caches the components that ProcessCutScene and UpdateSound use later. They are read from the
    /// accessor, so Accessor must be assigned before this runs.
    /// </summary>
    public void Awake() {
        _pickedCharacterSpine = Accessor.Character_Picked.GetComponent<FastSpine>();
        _evolvedCharacterSpine = Accessor.Character_Evolved.GetComponent<FastSpine>();
        _materialSpines[0] = Accessor.Material_First.GetComponent<FastSpine>();
        _materialSpines[1] = Accessor.Material_Second.GetComponent<FastSpine>();
        _materialSpines[2] = Accessor.Material_Third.GetComponent<FastSpine>();
        _materialSmiles[0] = Accessor.Material_First_Smile;
        _materialSmiles[1] = Accessor.Material_Second_Smile;
        _materialSmiles[2] = Accessor.Material_Third_Smile;
        _controlAnimation = GetComponent<Animation>();
        _characterInfo = ((Component)Accessor.CharacterInfo).GetComponent<CutSceneCharacterInfo>();
    }

    public void Update() {
        UpdateSound();
    }

    /// <summary>
    /// Each sound plays in the first frame its marker object is active, and its flag keeps it from
    /// playing again. When sound is off the method returns early, so no flag is set.
    /// </summary>
    private void UpdateSound() {
        if (!G.Config.Sound)
            return;

        // Once a skip has been requested, the start sound is stopped a single time, and only if it
        // had already started.
        if (_skipAnimationRequested && _hasPlayedEvolveStartSound && !_hasStoppedEvolveStartSound) {
            if (!string.IsNullOrEmpty(SoundForEvolveStart))
                AudioController.Stop(SoundForEvolveStart);
            _hasStoppedEvolveStartSound = true;
        }

        if (!_hasPlayedEvolveStartSound && Accessor.PlaySound_EvolveStart.activeSelf) {
            if (!string.IsNullOrEmpty(SoundForEvolveStart))
                AudioController.Play(SoundForEvolveStart);
            _hasPlayedEvolveStartSound = true;
        }

        if (!_hasPlayedAcquiredSound && Accessor.PlaySound_CharacterAcquired.activeSelf) {
            if (!string.IsNullOrEmpty(SoundForAcquiredCharacter))
                AudioController.Play(SoundForAcquiredCharacter);
            _hasPlayedAcquiredSound = true;
        }

        // Unlike the other sounds, this one also needs the character to be flagged as newly
        // acquired.
        if (!_hasPlayedNewlyAcquiredSound && _isNewlyAcquired && Accessor.PlaySound_NewCharacterAcquired.activeSelf) {
            if (!string.IsNullOrEmpty(SoundForNewlyAcquiredCharacter))
                AudioController.Play(SoundForNewlyAcquiredCharacter);
            _hasPlayedNewlyAcquiredSound = true;
        }
    }

    private void SetNewMark() {
        ((Component)Accessor.NewMark_Texture).gameObject.SetActive(_isNewlyAcquired);
    }

    protected override IEnumerator ProcessCutScene(CutSceneArgument cutSceneArg) {
        Argument arg = (Argument)cutSceneArg.Data;

        int id = arg != null ? arg.CharacterId : CharacterId;
        short characterLevel = arg != null ? arg.CharacterLevel : (short)1;
        short powerLevel = arg != null ? arg.PowerLevel : (short)0;
        int awakeningData = arg != null ? arg.AwakeningData : 0;

        // An id of 0 ends the cut scene before any state is touched.
        if (id == 0)
            yield break;

        // Clears the confirmation state so an earlier confirmation does not carry over into this
        // run.
        WaitForUserConfirm = false;
        HasUserConfirmed = false;

        Character characterData = Character.Table[id];

        // Without an argument, the new mark is random. With an argument, it is shown when the
        // evolution target's card id is in the newly collected list.
        bool isNew = UnityEngine.Random.Range(0, 2) == 0;
        if (arg != null) {
            System.Collections.Generic.List<int> newCards = G.GetNewlyCollectedCardList();
            isNew = newCards.Contains(characterData.EvolutionTarget.CardId);
        }

        _isNewlyAcquired = isNew;

        SetNewMark();

        // The info panel describes the evolution target, not the picked character.
        yield return StartCoroutine(_characterInfo.ProcessSetCharacterInfo(characterData.EvolutionTarget.Id, characterLevel, powerLevel, awakeningData));

        ResourceRequest<SkeletonDataAsset> modelArg = new ResourceRequest<SkeletonDataAsset> { Id = id };

        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(modelArg));

        SkeletonDataAsset model = modelArg.Result;

        // The object can be destroyed while a load is running. Unity's overloaded == reports a
        // destroyed object as null, so the scene stops here.
        if (gameObject == null || model == null)
            yield break;

        _pickedCharacterSpine.Load(model);
        _pickedCharacterSpine.PlayAnimation("Idle", true, 1f, 0f, 0f, 0f);
        CutSceneCharacterAcquired.MakeSpineToFitScreen(Accessor.Character_Picked, _pickedCharacterSpine);

        int materialCount = characterData.EvolutionMaterialIds.Length;
        // The first material object is never toggled. A count of 1 hides the second and third, and
        // a count of 3 shows all three.
        Accessor.Material_Second.SetActive(materialCount > 1);
        Accessor.Material_Third.SetActive(materialCount > 2);
        for (int i = 0; i < materialCount; ++i) {
            modelArg = new ResourceRequest<SkeletonDataAsset> { Id = characterData.EvolutionMaterialIds[i].Id };
            yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(modelArg));
            model = modelArg.Result;
            if (gameObject == null || model == null)
                yield break;

            _materialSpines[i].Load(model);
            _materialSpines[i].PlayAnimation("Defeat", true, 1f, 0f, 0f, 0f);
        }
        modelArg = new ResourceRequest<SkeletonDataAsset> { Id = characterData.EvolutionTarget.Id };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(modelArg));
        model = modelArg.Result;
        if (gameObject == null || model == null)
            yield break;

        // Stopping before playing restarts the control animation from its beginning.
        _controlAnimation.Stop();
        _controlAnimation.Play();

        // Resets the flag after loading, so any clicks made during loading are discarded.
        _skipAnimationRequested = false;
        StartCoroutine(CheckSkipAnimation());

        for (int i = 0; i < materialCount; ++i) {
            // Materials react in order. Each one waits for its smile marker unless a skip releases
            // the wait.
            while (_materialSmiles[i].activeSelf == false && !_skipAnimationRequested)
                yield return null;

            _materialSpines[i].PlayAnimation("Victory", false, 1f, 0f, 0f, 0f);
        }

        while (Accessor.EvolveDone.activeSelf == false && !_skipAnimationRequested)
            yield return null;

        _evolvedCharacterSpine.Load(model);
        // Resets the skeleton to its setup pose whenever an animation starts, so Idle begins from
        // a clean pose after Victory.
        _evolvedCharacterSpine.AnimationState.Start += (state, index) => _evolvedCharacterSpine.Skeleton.SetToSetupPose();
        _evolvedCharacterSpine.AddAnimation("Victory", false, 0f, 1f);
        _evolvedCharacterSpine.AddAnimation("Idle", true, 0f, 1f);
        CutSceneCharacterAcquired.MakeSpineToFitScreen(Accessor.Character_Evolved, _evolvedCharacterSpine);

        // A skip does not release this wait, so the info panel must actually become active.
        while (_characterInfo.gameObject.activeSelf == false)
            yield return null;

        // Lets the base class accept a confirmation. The loop below then holds the cut scene open
        // until HasUserConfirmed is set.
        WaitForUserConfirm = true;

        while (HasUserConfirmed == false)
            yield return null;
    }

    /// <summary>
    /// Runs alongside ProcessCutScene. When a skip arrives, it sets the time of the Evolve state to
    /// 420 seconds.
    /// </summary>
    private IEnumerator CheckSkipAnimation() {
        while (!_skipAnimationRequested)
            yield return null;

        _controlAnimation["Evolve"].time = 420f;
    }

    /// <summary>
    /// Background click handler. It only sets the flag; CheckSkipAnimation and the waits in
    /// ProcessCutScene act on it.
    /// </summary>
    public void OnBackGroundClick() {
        _skipAnimationRequested = true;
    }
}
