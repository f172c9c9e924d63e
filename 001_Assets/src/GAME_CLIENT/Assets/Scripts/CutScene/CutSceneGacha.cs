/*
 * Runs a gacha cut scene in which the user drags a spine lever down, plays the matching animation,
 * and shows the characters pulled. Release at the bottom starts the "GachaSingle" or
 * "GachaMultiple" animation. The result coroutines and the Update sound code poll GameObjects that
 * the animation switches on (GachaPickingDone, the character objects and the sound markers) to
 * know when to show each character or play each sound. Awake must run first: it fills four
 * parallel lists of eleven entries, where index i is the i-th pulled character. The confirm flags
 * keep the result coroutines waiting until the OK or back handlers clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon.Data;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Spine;
using TemplateTable;
using UnityEngine;
using Random = System.Random;

public partial class CutSceneGacha : CutSceneObject
{
    public class Argument
    {
        public List<Goods> GoodsList;
        public GachaType MachineType;
        public int Count;
        public int ProductId;
    }

    /// <summary>
    /// Result for one pull; IsNew drives the new mark, the slot's new icon and, in single mode, the
    /// newly-acquired sound.
    /// </summary>
    private class AcquiredCharacterData
    {
        public int Id;
        public short PowerLevel;
        public SkeletonDataAsset Model;
        public bool IsNew;
    }

    /// <summary>
    /// Chooses which background and star pair SetLayout turns on; None turns all three pairs off.
    /// </summary>
    private enum LayoutType
    {
        None = 0,
        
        Ruby,
        Fame,
        Medal
    }

    /// <summary>
    /// IsMultipleTypeMachine counts RubyMultiple, FameMultiple, MedalGachaMulti and MultiAdd as
    /// multiple, and every other value, including None and SingleAdd, as single. GachaSingle and
    /// GachaMulti have the same values as RubySingle and RubyMultiple, so they compare equal to
    /// them.
    /// </summary>
    public enum GachaType
    {
        None = 0,

        RubySingle,
        RubyMultiple,
        FameSingle,
        FameMultiple,
        MedalGachaSingle,
        MedalGachaMulti,
        SingleAdd,
        MultiAdd,

        GachaSingle = RubySingle,
        GachaMulti = RubyMultiple,
    }

    // camera
    private UnityEngine.Camera _cutSceneCamera;
    private UnityEngine.Camera _cutSceneUiCamera;

    // gacha
    public GachaType MachineType;
    public string SoundForMachineStartSingle;
    public string SoundForMachineStartMultiple;
    public string SoundForAcquiredCharacter;
    public string SoundForNewlyAcquiredCharacter;
    public int[] CharacterIdList;
    public CutSceneGachaAccessor Accessor;

    /// <summary>
    /// Gates UpdateInput; OnInputReleased clears it once the lever reaches the bottom, so the
    /// animation cannot be started twice.
    /// </summary>
    private bool _userInputAvailable;
    private FastSpine _arrowSpine;
    private FastSpine _machineSpine;
    private Spine.Bone _machineLeverBone;

    /// <summary>
    /// Parallel to _characterModels, _characterAcquiredSounds and _characterSpines; all four get
    /// eleven entries in Awake, in pull order, which covers ten grid slots plus the additional
    /// slot.
    /// </summary>
    private readonly List<GameObject> _characterObjects =
        new List<UnityEngine.GameObject>();

    private readonly List<GameObject> _characterModels =
        new List<UnityEngine.GameObject>();

    private readonly List<GameObject> _characterAcquiredSounds =
        new List<GameObject>();

    private readonly List<FastSpine> _characterSpines =
        new List<FastSpine>();

    private UnityEngine.Animation _controlAnimation;
    private CutSceneCharacterInfo _characterInfo;
    private GachaType _machineType;

    /// <summary>
    /// Last screen Y seen, so that each OnInputPressing call applies only the movement since the
    /// previous call.
    /// </summary>
    private float _recentlyPressedPosY;
    /// <summary>
    /// Spring-back tween started on release; a new press kills it so the tween and the drag do not
    /// both write Rotation.
    /// </summary>
    private Tweener _reverseLeverTweener;

    /// <summary>
    /// Lever rotation range: Max is the rest position, and reaching Min on release starts the
    /// machine animation.
    /// </summary>
    private const float LevelRotationMax = 40.11f;
    private const float LevelRotationMin = -24.11f;

    private bool _hasPlayedStartSoundForMultiple;
    /// <summary>
    /// Next character sound marker to watch in multiple mode; it moves forward by at most one per
    /// frame.
    /// </summary>
    private int _playedAcquiredSoundIndex;

    /// <summary>
    /// Maps each result slot to its index in the result list and in _characterObjects, for use when
    /// a slot is clicked.
    /// </summary>
    private readonly Dictionary<CharacterSlot, int> _gachaSlotMap =
        new Dictionary<CharacterSlot, int>();

    /// <summary>
    /// True while ProcessShowResultForMultipleGacha waits; OnGachaResultButtonOkClick clears it so
    /// the coroutine can finish.
    /// </summary>
    private bool _isGachaResultOkButtonEnabled;

    private bool _isNewlyAcquired;
    private bool _hasPlayedStartSoundForSingle;
    private bool _hasPlayedAcquiredSound;
    private bool _hasPlayedNewlyAcquiredSound;
    /// <summary>
    /// True while ProcessShowResultForSingleGacha waits; the single branch of
    /// OnCharacterInfoButtonOkClick clears it.
    /// </summary>
    private bool _isCharacterInfoButtonOkEnabled;

    /// <summary>
    /// The Accessor references are added in a fixed order, so index i means the same pull in every
    /// list; each spine is taken from the model at the same index.
    /// </summary>
    public void Awake()
    {
        _userInputAvailable = false;
        _arrowSpine = Accessor.GuideArrow.GetComponent<FastSpine>();
        _machineSpine = Accessor.GachaMachine.GetComponent<FastSpine>();

        _characterObjects.Add(Accessor.Character_First);
        _characterObjects.Add(Accessor.Character_Second);
        _characterObjects.Add(Accessor.Character_Third);
        _characterObjects.Add(Accessor.Character_Fourth);
        _characterObjects.Add(Accessor.Character_Fifth);
        _characterObjects.Add(Accessor.Character_Sixth);
        _characterObjects.Add(Accessor.Character_Seventh);
        _characterObjects.Add(Accessor.Character_Eighth);
        _characterObjects.Add(Accessor.Character_Ninth);
        _characterObjects.Add(Accessor.Character_Tenth);
        _characterObjects.Add(Accessor.Character_Eleventh);

        _characterModels.Add(Accessor.Character_First_Model);
        _characterModels.Add(Accessor.Character_Second_Model);
        _characterModels.Add(Accessor.Character_Third_Model);
        _characterModels.Add(Accessor.Character_Fourth_Model);
        _characterModels.Add(Accessor.Character_Fifth_Model);
        _characterModels.Add(Accessor.Character_Sixth_Model);
        _characterModels.Add(Accessor.Character_Seventh_Model);
        _characterModels.Add(Accessor.Character_Eighth_Model);
        _characterModels.Add(Accessor.Character_Ninth_Model);
        _characterModels.Add(Accessor.Character_Tenth_Model);
        _characterModels.Add(Accessor.Character_Eleventh_Model);

        _characterAcquiredSounds.Add(Accessor.Character_First_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Second_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Third_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Fourth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Fifth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Sixth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Seventh_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Eighth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Ninth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Tenth_PlaySound);
        _characterAcquiredSounds.Add(Accessor.Character_Eleventh_PlaySound);

        foreach (var characterModel in _characterModels)
        {
            _characterSpines.Add(
                characterModel.GetComponent<FastSpine>());
        }

        _controlAnimation = GetComponent<UnityEngine.Animation>();
        _characterInfo =
            Accessor.CharacterInfo.GetComponent<CutSceneCharacterInfo>();

        Accessor.Mark_FavoriteMark_Label.text =
            Nls.Str("좋아요!");
    }

    public void Update()
    {
        UpdateInput();
        UpdateSound();
    }

    /// <summary>
    /// Handles at most two touches. The first touch is compared with its own phase, so Began counts
    /// as a press and Ended as a release. A second touch counts as a press or release only when its
    /// phase matches the first: for example, touch 0 Moved with touch 1 Began sends touch 1 to
    /// OnInputPressing.
    /// </summary>
    private void UpdateInput()
    {
        if (!_userInputAvailable)
            return;

        if (Input.touchCount > 0)
        {
            var validTouchNumber = Math.Min(Input.touchCount, 2);

            var prevPhase = (validTouchNumber > 0) ?
                Input.touches[0].phase :
                TouchPhase.Canceled;

            for (var i = 0; i < validTouchNumber; ++i)
            {
                var touch = Input.touches[i];
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        if (touch.phase == prevPhase)
                            OnInputPressed(touch.position);
                        else
                            OnInputPressing(touch.position);
                        break;

                    case TouchPhase.Ended:
                        if (touch.phase == prevPhase)
                            OnInputReleased(touch.position);
                        break;

                    default:
                        OnInputPressing(touch.position);
                        break;
                }

                prevPhase = touch.phase;
            }
        }
        else if (Input.touchCount == 0)
        {
            // The mouse is used only when there are no touches, with button 0 standing in for a
            // single finger.
            if (Input.GetMouseButtonDown(0))
                OnInputPressed(Input.mousePosition);
            else if (Input.GetMouseButtonUp(0))
                OnInputReleased(Input.mousePosition);
            else if (Input.GetMouseButton(0))
                OnInputPressing(Input.mousePosition);
        }
    }

    /// <summary>
    /// Any spring-back still running is stopped, and the start point is reset so the first drag
    /// delta begins at zero.
    /// </summary>
    private void OnInputPressed(Vector2 pos)
    {
        if (_reverseLeverTweener != null)
        {
            _reverseLeverTweener.Kill();
            _reverseLeverTweener = null;
        }

        _recentlyPressedPosY = pos.y;
    }

    /// <summary>
    /// Moving up raises the rotation by a third of the pixel delta and moving down lowers it,
    /// clamped to [-24.11, 40.11]. Example: from 40.11, a drag down of 200 px gives 40.11 - 66.67 =
    /// -26.56, which is clamped to -24.11.
    /// </summary>
    private void OnInputPressing(Vector2 pos)
    {
        var oldZ = _machineLeverBone.Rotation;
        var posDelta = pos.y - _recentlyPressedPosY;

        var newZ = (float)Math.Min(oldZ + posDelta / 3.0f, LevelRotationMax);
        _machineLeverBone.Rotation = (float)Math.Max(newZ, LevelRotationMin);
        _recentlyPressedPosY = pos.y;
    }

    /// <summary>
    /// Because of the clamp, the lever is fully pulled only when rotation equals LevelRotationMin.
    /// Any other release tweens it back to Max over diff/360 seconds; for example, from 0 the diff
    /// is 40.11, giving about 0.11 s. At Max nothing happens.
    /// </summary>
    private void OnInputReleased(Vector2 pos)
    {
        var curZ = _machineLeverBone.Rotation;
        if (curZ > LevelRotationMin)
        {
            var diffZ = LevelRotationMax - curZ;
            if (diffZ > 0.0f)
            {
                const float Speed = 1.0f;
                var duration = diffZ / 360.0f * Speed;
                _reverseLeverTweener = _machineLeverBone.TweenTo("Rotation", LevelRotationMax, duration);
            }
            return;
        }

        _userInputAvailable = false;

        // The animation is stopped first so that Play restarts it from the beginning.
        _controlAnimation.Stop();
        var animationName = string.Format("Gacha{0}",
            IsMultipleTypeMachine() ? "Multiple" : "Single");
        _controlAnimation.Play(animationName);
    }

    private void UpdateSound()
    {
        // With sound disabled, no marker is checked and no played flag is set.
        if (!G.Config.Sound)
            return;

        if (!IsMultipleTypeMachine()) {
            UpdateSoundForSingleType();
        } else {
            UpdateSoundForMultipleType();
        }
    }

    private bool IsMultipleTypeMachine()
    {
        return _machineType == GachaType.RubyMultiple ||
               _machineType == GachaType.FameMultiple ||
               _machineType == GachaType.MedalGachaMulti || _machineType == GachaType.MultiAdd;
    }
    
    /// <summary>
    /// Sets the orthographic size to 120 scaled by AffectedHeight/BaseHeight; for example, a ratio
    /// of 1.5 gives 180. It does nothing if no object named "CutScene Camera" exists.
    /// </summary>
    private void SetCamera()
    {
        var obj = GameObject.Find("CutScene Camera");
        if (obj != null) {
            _cutSceneCamera = obj.GetComponent<UnityEngine.Camera>();
            var fitInfo = UiUtility.GetUiFitInfo();
            var RATIO = (float)fitInfo.AffectedHeight / fitInfo.BaseHeight;
            _cutSceneCamera.orthographicSize = 120.0f * RATIO;
            _cutSceneCamera.transform.SetLocalPositionXY(-80.0f, 50.0f);
        }
    }

    /// <summary>
    /// Moves the camera in ten steps from size 120 at (-80, 50) to size 180 at (0, 0), both scaled
    /// by the fit ratio. Step i=0 gives 126 at (-72, 45). Each wait lasts at least one frame.
    /// </summary>
    private IEnumerator MoveCamera()
    {
        GameObject cutSceneCameraObj = GameObject.Find("CutScene Camera");
        if (cutSceneCameraObj != null) {
            _cutSceneCamera = cutSceneCameraObj.GetComponent<UnityEngine.Camera>();
            var fitInfo = UiUtility.GetUiFitInfo();
            var RATIO = (float)fitInfo.AffectedHeight / fitInfo.BaseHeight;
            for (int i = 0; i < 10; ++i) {
                _cutSceneCamera.orthographicSize = (120.0f + (60.0f * (i + 1)) / 10.0f) * RATIO;
                _cutSceneCamera.transform.SetLocalPositionXY(-80.0f + (80.0f * (i + 1)) / 10.0f, 50.0f - (50.0f * (i + 1)) / 10.0f);
                yield return new WaitForSeconds(0.005f);
            }
        }
    }

    /// <summary>
    /// On an unknown id the error is logged and the previous message text stays.
    /// </summary>
    private void SetRarityMessage(int characterId) {
        var character = Character.Table.TryGet(characterId);
        if (character == null)
        {
            G.Logger.ErrorFormat("could not find character {0}", characterId);
            return;
        }

        Accessor.Message_Label.text = Nls.Format("{0} 캐릭터획득",
            CharacterRarityString.GetLocaleString(character.Rarity));
    }

    private void SetNewMark(bool isNew)
    {
        Accessor.Mark_NewMark.gameObject.SetActive(isNew);
    }

    /// <summary>
    /// Uses the table indexer, not TryGet. The mark also depends on the shared _isNewlyAcquired
    /// flag, not on a per-character value, together with the rarity threshold and the material
    /// check.
    /// </summary>
    private void SetFavoriteMark(int characterId)
    {
        var character = Character.Table[characterId];

        Accessor.Mark_FavoriteMark.gameObject.SetActive(
            _isNewlyAcquired
            && character.Rarity >= GameRule.Data.AutoFavoriteCharacterRarity
            && !character.IsMaterial);
    }

    /// <summary>
    /// Polls once per frame until the animation activates GachaPickingDone, then hides the ruby,
    /// fame and black backgrounds.
    /// </summary>
    private IEnumerator ProcessWaitForGachaPickingDone()
    {
        while (!Accessor.GachaPickingDone.activeSelf)
        {
            yield return null;
        }

        Accessor.Background_Ruby.SetActive(false);
        Accessor.Background_Fame.SetActive(false);
        Accessor.Background_Black.gameObject.SetActive(false);
    }

    /// <summary>
    /// The setup-pose reset runs at the start of each animation, so bone state from Victory does
    /// not carry into Idle. Victory plays once, then Idle loops.
    /// </summary>
    private static void ShowAcquiredCharacter(GameObject go, FastSpine spine, SkeletonDataAsset model)
    {
        spine.Load(model);
        spine.AnimationState.Start += (state, index) =>
        {
            spine.Skeleton.SetToSetupPose();
        };
        spine.AddAnimation("Victory", false, 0.0f, 1.0f);
        spine.AddAnimation("Idle", true, 0.0f, 1.0f);
        CutSceneCharacterAcquired.MakeSpineToFitScreen(go, spine);
    }

    /// <summary>
    /// This override does not call the base, so HasUserConfirmed is not set here. In multiple mode
    /// it both returns to the result panel and clears the result flag, which ends the result wait.
    /// </summary>
    public override void OnBackButtonClick()
    {
        OnCharacterInfoButtonOkClick();

        if (IsMultipleTypeMachine())
        {
            OnGachaResultButtonOkClick();
        }
    }
    
    /// <summary>
    /// Does nothing unless a result coroutine has set WaitForUserConfirm.
    /// </summary>
    public void OnCharacterInfoButtonOkClick()
    {
        if (!WaitForUserConfirm)
        {
            return;
        }

        // 단일 타입이면 즉시 종료
        if (!IsMultipleTypeMachine())
        {
            // The single-mode flag is cleared only once, and clearing it releases
            // ProcessShowResultForSingleGacha.
            if (!_isCharacterInfoButtonOkEnabled)
            {
                return;
            }

            _isCharacterInfoButtonOkEnabled = false;
        }
        else
        {
            // 다중 뽑의 경우 결과 화면으로 전환
            foreach (var characterObject in _characterObjects) {
                characterObject.SetActive(false);
            }

            // Undoes ProcessShowCharacterInfo, which set the overlay alpha to 1 and showed these
            // objects. The result wait itself stays in place.
            Accessor.CharacterInfo.gameObject.SetActive(false);

            // For DimLayer in Front of Model
            var tempColor = Accessor.Overlay.GetComponent<tk2dSprite>().color;
            Accessor.Overlay.GetComponent<tk2dSprite>().color =
                new Color(tempColor.r, tempColor.g, tempColor.b, 0);
            Accessor.Mark.SetActive(false);

            Accessor.GachaResultPanel.SetActive(true);
            Accessor.Background_Black.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Exactly one pair is shown for Ruby, Fame or Medal.
    /// </summary>
    private void SetLayout(LayoutType layout)
    {
        Accessor.Background_Ruby.SetActive(layout == LayoutType.Ruby);
        Accessor.Star_Ruby.SetActive(layout == LayoutType.Ruby);

        Accessor.Background_Fame.SetActive(layout == LayoutType.Fame);
        Accessor.Star_Fame.SetActive(layout == LayoutType.Fame);

        Accessor.Background_Medal.SetActive(layout == LayoutType.Medal);
        Accessor.Star_Medal.SetActive(layout == LayoutType.Medal);
    }
    
    /// <summary>
    /// The start sound plays once. Character sounds follow marker order, so a later marker that
    /// turns on early waits until the earlier ones have played.
    /// </summary>
    private void UpdateSoundForMultipleType()
    {
        if (!_hasPlayedStartSoundForMultiple &&
            Accessor.PlaySound_MachineStartMultiple.activeSelf)
        {
            if (!string.IsNullOrEmpty(SoundForMachineStartMultiple))
                AudioController.Play(SoundForMachineStartMultiple);
            _hasPlayedStartSoundForMultiple = true;
        }

        if (_playedAcquiredSoundIndex < _characterAcquiredSounds.Count &&
            _characterAcquiredSounds[_playedAcquiredSoundIndex].activeSelf)
        {
            if (!string.IsNullOrEmpty(SoundForAcquiredCharacter))
                AudioController.Play(SoundForAcquiredCharacter);
            ++_playedAcquiredSoundIndex;
        }
    }

    /// <summary>
    /// Builds the slots first, then waits for the machine animation. For each pull it waits until
    /// the animation activates that character object before loading its model and messages; the
    /// list can hold at most eleven entries, since _characterObjects has eleven.
    /// </summary>
    private IEnumerator ProcessShowResultForMultipleGacha(List<AcquiredCharacterData> dataList)
    {
        if (!IsMultipleTypeMachine())
        {
            G.Logger.DebugFormat("MachineType Not Match - need MultipleType");
            yield break;
        }

        BuildGachaResultSlots(dataList);

        // Gacha Machine이 끝나기 전까진 Result Dialog를 띄우지 않는다.
        yield return StartCoroutine(ProcessWaitForGachaPickingDone());

        var idx = 0;
        while (idx < dataList.Count)
        {
            while (!_characterObjects[idx].activeSelf)
            {
                yield return null;
            }

            var data = dataList[idx];

            ShowAcquiredCharacter(_characterModels[idx], _characterSpines[idx], data.Model);
            SetRarityMessage(data.Id);
            SetNewMark(data.IsNew);
            SetFavoriteMark(data.Id);
            ++idx;
        }

        // ..님이 .. 캐릭터를 줄 세우기 모션처럼 보이기 위해 0.5f Delay 추가.
        yield return new WaitForSeconds(0.5f);

        // 다중 뽑의 경우 뽑기 연출에서 바로 결과 화면으로 애니메이션 적용
        _controlAnimation["GachaMultiple"].time = 15.06f;

        // The control animation has just been jumped to a fixed time in "GachaMultiple" so the
        // result screen follows at once.
        AudioController.Play("GachaResultMultiple");

        Accessor.Background_Black.gameObject.SetActive(true);
        Accessor.GachaResultPanel.SetActive(true);

        // Enable button after all animations played
        while (!Accessor.GachaResultPanel.gameObject.activeSelf)
        {
            yield return null;
        }

        // The coroutine stays here until OnGachaResultButtonOkClick or the back button clears the
        // flag.
        WaitForUserConfirm = true;
        _isGachaResultOkButtonEnabled = true;

        while (_isGachaResultOkButtonEnabled)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The template is turned on so its clones start active, and turned off again at the end. Ten
    /// slots form a 5x2 grid at x = -270 + (i%5)*135 and y = -135*(i/5); for example, i=7 is at (0,
    /// -135). Slots with no data are still mapped, but their character slot is left as the template
    /// had it.
    /// </summary>
    private void BuildGachaResultSlots(List<CutSceneGacha.AcquiredCharacterData> dataList)
    {
        Accessor.GachaSlotTemplate.gameObject.SetActive(true);

        for (var i = 0; i < 10; ++i)
        {
            var slotObject = (GameObject) Instantiate(Accessor.GachaSlotTemplate.gameObject);
            slotObject.transform.parent = Accessor.GachaSlots.transform;
            slotObject.transform.SetLocalPositionX(-270 + (i % 5) * 135);
            slotObject.transform.SetLocalPositionY(-135 * (i / 5));
            slotObject.transform.localScale = Vector3.one;

            var gachaSlotAccessor = slotObject.GetComponent<GachaSlotAccessor>();

            gachaSlotAccessor.NewIcon.gameObject.SetActive(false);

            var hasData = (i < dataList.Count);
            if (hasData)
            {
                var data = dataList[i];

                gachaSlotAccessor.CharacterSlot.gameObject.SetActive(true);
                gachaSlotAccessor.CharacterSlot.CharacterId = data.Id;
                gachaSlotAccessor.CharacterSlot.PowerLevel = data.PowerLevel;
                gachaSlotAccessor.CharacterSlot.Clicked = OnGachaSlotClick;
                gachaSlotAccessor.NewIcon.gameObject.SetActive(data.IsNew);
            }

            _gachaSlotMap.Add(gachaSlotAccessor.CharacterSlot, i);
        }

        // An eleventh result goes to the separate AdditionalGachaSlot, and the panel and OK button
        // are moved to make room.
        if (dataList.Count == 11)
        {
            Accessor.GachaResultPanel.transform.SetLocalPositionY(165);
            Accessor.GachaResultButtonOk.transform.SetLocalPositionY(-460);

            Accessor.AdditionalGachaSlot.gameObject.SetActive(true);

            var gachaSlotAccessor = Accessor.AdditionalGachaSlot;
            gachaSlotAccessor.NewIcon.gameObject.SetActive(false);

            var data = dataList[10];

            gachaSlotAccessor.CharacterSlot.gameObject.SetActive(true);
            gachaSlotAccessor.CharacterSlot.CharacterId = data.Id;
            gachaSlotAccessor.CharacterSlot.PowerLevel = data.PowerLevel;
            gachaSlotAccessor.CharacterSlot.Clicked = OnGachaSlotClick;
            gachaSlotAccessor.NewIcon.gameObject.SetActive(data.IsNew);

            _gachaSlotMap.Add(gachaSlotAccessor.CharacterSlot, 10);
        }

        Accessor.GachaSlotTemplate.gameObject.SetActive(false);
    }

    public void OnGachaSlotClick(CharacterSlot slot)
    {
        StartCoroutine(ProcessShowCharacterInfo(slot));
    }

    /// <summary>
    /// Expects the slot's grandparent to hold the GachaSlotAccessor and reads "new" from that
    /// slot's icon visibility. The matching character object is placed at x = -110 at full scale,
    /// and the overlay alpha is set to 1.
    /// </summary>
    private IEnumerator ProcessShowCharacterInfo(CharacterSlot slot)
    {
        Accessor.GachaResultPanel.SetActive(false);

        var accessor = slot.transform.parent.parent.GetComponent<GachaSlotAccessor>();
        var characterId = slot.CharacterId;
        var powerLevel = slot.PowerLevel;
        var isNew = accessor.NewIcon.gameObject.activeSelf;

        yield return StartCoroutine(_characterInfo.ProcessSetCharacterInfo(characterId, 1, powerLevel, 0));

        SetRarityMessage(characterId);
        SetNewMark(isNew);
        SetFavoriteMark(characterId);

        Accessor.Characters.SetActive(true);

        var idx = _gachaSlotMap[slot];
        _characterObjects[idx].transform.SetLocalPositionX(-110);
        _characterObjects[idx].transform.localScale = new Vector3(1, 1, 1);
        _characterObjects[idx].SetActive(true);
        Accessor.Mark.SetActive(true);

        Accessor.Background_Black.gameObject.SetActive(false);
        // For DimLayer in Front of Model
        var tempColor = Accessor.Overlay.GetComponent<tk2dSprite>().color;
        Accessor.Overlay.GetComponent<tk2dSprite>().color =
            new Color(tempColor.r, tempColor.g, tempColor.b, 1);

        Accessor.CharacterInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clearing the flag ends the wait loop at the end of ProcessShowResultForMultipleGacha.
    /// </summary>
    public void OnGachaResultButtonOkClick()
    {
        if (!_isGachaResultOkButtonEnabled)
        {
            return;
        }

        _isGachaResultOkButtonEnabled = false;
    }

    private void UpdateSoundForSingleType()
    {
        if (!_hasPlayedStartSoundForSingle &&
            Accessor.PlaySound_MachineStartSingle.activeSelf)
        {
            if (!string.IsNullOrEmpty(SoundForMachineStartSingle))
                AudioController.Play(SoundForMachineStartSingle);
            _hasPlayedStartSoundForSingle = true;
        }

        if (!_hasPlayedAcquiredSound &&
            Accessor.PlaySound_CharacterAcquired.activeSelf)
        {
            if (!string.IsNullOrEmpty(SoundForAcquiredCharacter))
                AudioController.Play(SoundForAcquiredCharacter);
            _hasPlayedAcquiredSound = true;
        }

        // This sound depends on _isNewlyAcquired, which ProcessShowResultForSingleGacha sets from
        // the pull data.
        if (!_hasPlayedNewlyAcquiredSound &&
            _isNewlyAcquired &&
            Accessor.PlaySound_NewCharacterAcquired.activeSelf)
        {
            if (!string.IsNullOrEmpty(SoundForNewlyAcquiredCharacter))
                AudioController.Play(SoundForNewlyAcquiredCharacter);
            _hasPlayedNewlyAcquiredSound = true;
        }
    }

    /// <summary>
    /// The order is: set the flag and messages, fill the info panel, wait for the machine, load the
    /// model into slot 0, wait until the info panel is active, then wait for OK.
    /// </summary>
    private IEnumerator ProcessShowResultForSingleGacha(AcquiredCharacterData data)
    {
        if (IsMultipleTypeMachine())
        {
            G.Logger.DebugFormat("MachineType Not Match - need SingleType");
            yield break;
        }

        _isNewlyAcquired = data.IsNew;

        SetRarityMessage(data.Id);
        SetNewMark(data.IsNew);
        SetFavoriteMark(data.Id);

        yield return StartCoroutine(_characterInfo.ProcessSetCharacterInfo(data.Id, 1, data.PowerLevel, 0));

        yield return StartCoroutine(ProcessWaitForGachaPickingDone());

        ShowAcquiredCharacter(_characterModels[0], _characterSpines[0], data.Model);

        // Wait until character info panel shown
        while (!_characterInfo.gameObject.activeSelf)
        {
            yield return null;
        }

        WaitForUserConfirm = true;
        _isCharacterInfoButtonOkEnabled = true;

        while (_isCharacterInfoButtonOkEnabled)
        {
            yield return null;
        }
    }
}
