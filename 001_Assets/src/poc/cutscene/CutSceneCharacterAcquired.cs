/*
 * Plays the character-acquired cut scene. ProcessCutScene unpacks its argument, falling back to
 * the inspector CharacterId when none is given. It fills the rarity text, new and favourite marks
 * and the info panel, then loads and fits the front Spine model and plays a Unity Animation that
 * reveals it. The coroutine waits for the white mask to clear, plays Victory then Idle, waits
 * until the info panel appears, and finally sets WaitForUserConfirm and waits for
 * HasUserConfirmed. Update plays the two acquisition sounds when the animation activates marker
 * objects.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public class CutSceneCharacterAcquired : CutSceneObject
{
    public int CharacterId;
    public string SoundForAcquiredCharacter;
    public string SoundForNewlyAcquiredCharacter;

    public CutSceneCharacterAcquiredAccessor Accessor;

    private FastSpine _characterSpine;
    private Animation _controlAnimation;
    private CutSceneCharacterInfo _characterInfo;

    /// <summary>
    /// Set by ProcessCutScene before the new mark, favourite mark and new-character sound read it.
    /// </summary>
    private bool _isNewlyAcquired = false;
    
    /// <summary>
    /// These latch to true after the first play, so each sound plays at most once.
    /// </summary>
    private bool _hasPlayedAcquiredSound = false;
    private bool _hasPlayedAcquiredNewSound = false;

    public class Argument
    {
        public int CharacterId;
        public int PowerLevel;
        public bool New;
    }

    public void Awake()
    {
        _controlAnimation = GetComponent<Animation>();
        _characterSpine = Accessor.Character_Model.GetComponent<FastSpine>();
        _characterInfo = Accessor.CharacterInfo.GetComponent<CutSceneCharacterInfo>();

        Accessor.Mark_FavoriteMark_Label.text = Nls.Str("좋아요!");
    }

    public void Update()
    {
        UpdateSound();
    }

    /// <summary>
    /// The marker GameObjects toggled by the animation act as sound cues. With sound off it returns
    /// before touching the flags, so the sounds are not marked as played.
    /// </summary>
    private void UpdateSound()
    {
        if (!G.Config.Sound)
            return;

        if (false == _hasPlayedAcquiredSound)
        {
            if (Accessor.PlaySound_CharacterAcquired.activeSelf)
            {
                if (string.IsNullOrEmpty(SoundForAcquiredCharacter) == false)
                    AudioController.Play(SoundForAcquiredCharacter);

                _hasPlayedAcquiredSound = true;
            }
        }

        if (_isNewlyAcquired && (false == _hasPlayedAcquiredNewSound))
        {
            if (Accessor.PlaySound_NewCharacterAcquired.activeSelf)
            {
                if (string.IsNullOrEmpty(SoundForNewlyAcquiredCharacter) == false)
                    AudioController.Play(SoundForNewlyAcquiredCharacter);

                _hasPlayedAcquiredNewSound = true;
            }
        }
    }

    private void SetRarityMessage(int characterId)
    {
        var cd = Character.Table.TryGet(characterId);
        if (cd == null)
        {
            G.Logger.ErrorFormat("could not find character {0}", characterId);
            return;
        }

        Accessor.Message_Label.text = Nls.Format("{0} 캐릭터획득", cd.Rarity.GetLocaleString());
    }

    private void SetNewMark()
    {
        Accessor.Mark_NewMark.gameObject.SetActive(_isNewlyAcquired);
    }

    /// <summary>
    /// Shown only for a newly acquired, non-material character whose rarity is at or above
    /// AutoFavoriteCharacterRarity.
    /// </summary>
    private void SetFavoriteMark(int characterId)
    {
        var cd = Character.Table[characterId];
        Accessor.Mark_FavoriteMark.gameObject.SetActive(
            _isNewlyAcquired && 
            cd.Rarity >= GameRule.Data.AutoFavoriteCharacterRarity && 
            cd.IsMaterial == false);
    }

    /// <summary>
    /// Scales the model so its bounds height fits 265 units, capped at 1.3. Height 200 gives 1.325,
    /// capped to 1.3; height 530 gives 0.5. The y offset moves the scaled bounds centre onto the
    /// origin.
    /// </summary>
    public static void MakeSpineToFitScreen(GameObject go, FastSpine spine)
    {
        const float MaxHeight = 265;

        var bounds = spine.GetBounds();
        var height = bounds.max.y - bounds.min.y;
        var scale = MaxHeight / height;
        
        if (scale > 1.3f)
            scale = 1.3f;

        go.transform.localScale = new Vector3(scale, scale, 1f);

        go.transform.SetLocalPositionY(-bounds.center.y * scale);
    }

    protected override IEnumerator ProcessCutScene(CutSceneArgument cutSceneArg)
    {
        var arg = (Argument)cutSceneArg.Data;

        // Unpack arguments
        var id = arg != null ? arg.CharacterId : this.CharacterId;
        var powerLevel = arg != null ? arg.PowerLevel : 0;
        // With no argument, the character counts as new and the power level is 0.
        _isNewlyAcquired = arg == null || arg.New;

        // Id 0 ends the cut scene immediately, without showing anything.
        if (id == 0)
            yield break;

        // Both flags are reset so a confirm left over from an earlier run cannot end this one
        // early.
        WaitForUserConfirm = HasUserConfirmed = false;

        SetRarityMessage(id);
        SetNewMark();
        SetFavoriteMark(id);

        // The info panel is filled at character level 1 with no awakening data.
        yield return StartCoroutine(_characterInfo.ProcessSetCharacterInfo(id, 1, powerLevel, 0));

        // 캐릭터 모델: 합성되는 리소스 이므로 원본 리소스를 사용하여 로드.
        var modelArg = new ResourceRequest<SkeletonDataAsset>
            {
                Id = (object)id,
            };
        yield return StartCoroutine(G.ResourceManager.ProcessLoadCharacterFrontModel(modelArg));
        var model = modelArg.Result;

        // Stops if the model failed to load or the object is gone.
        if (base.gameObject == null || model == null)
            yield break;

        _characterSpine.Load(model);
        _characterSpine.PlayAnimation("Idle", true);

        MakeSpineToFitScreen(Accessor.Character_Model, _characterSpine);

        _characterSpine.Color = Color.white;

        // Stop then Play restarts the reveal animation from its beginning.
        _controlAnimation.Stop();
        _controlAnimation.Play();

        // 밝아지는 애니메이션 보여주고
        while (Accessor.Character_WhiteMaskOn.activeSelf)
            yield return null;

        // On every animation start, the skeleton is reset to its setup pose.
        _characterSpine.AnimationState.Start += delegate(Spine.AnimationState state, int index)
        {
            // 내부 애니메이션 플레이 타임 초기화
            _characterSpine.Skeleton.SetToSetupPose();
        };

        _characterSpine.PlayAnimation("Victory", false);
        _characterSpine.AddAnimation("Idle", true, 0f, 1f);
        _characterSpine.Color = Color.clear;

        // result 애니메이션 끝난후 characterInfo 열리므로 아래와 같이 처리.
        while (_characterInfo.gameObject.activeSelf == false)
            yield return null;

        // The cut scene stays open until HasUserConfirmed is set.
        WaitForUserConfirm = true;
        while (!HasUserConfirmed)
            yield return null;
    }
}
