/*
 * Runs the loading screen: a progress bar that Update eases toward a target, a status counter, and
 * a tip area showing either a plain image or a character card. Textures loaded here, whether
 * lazily by property getters or by the tip coroutines, are recorded in _loadedImages and unloaded
 * in OnDisable. The character card is filled by a coroutine that hides the card and waits on the
 * background and skill-icon loads. It shows the card again only at the end. The leader-skill panel
 * and the version indicator are created on first access from prefab instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GameCommon.Data;

using Core.Utility;

using TemplateTable;

using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	public LoadingScreenAccessor Accessor;

	public PrefabInstance VersionIndicatorPrefab;
	private VersionIndicator _versionIndicator;
	public VersionIndicator VersionIndicator
	{
		get
		{
			if (_versionIndicator == null)
			{
				_versionIndicator = VersionIndicatorPrefab.GetInstance().GetComponent<VersionIndicator>();
				// Created once and given a fixed depth; later reads return the same instance.
				_versionIndicator.Depth = 11099;
			}
			return _versionIndicator;
		}
	}

	private LeaderSkillInfo _leaderSkillInfo;
	public LeaderSkillInfo LeaderSkillInfo
	{
		get
		{
			if (_leaderSkillInfo == null)
			{
				GameObject prefab = Accessor.CharacterInfo_LeaderSkillInfoPrefabInstance; // LoadingScreen.prefab 에서 등록해주세요.
				_leaderSkillInfo = prefab.GetComponent<PrefabInstance>().GetInstance().GetComponent<LeaderSkillInfo>();
			}
			return _leaderSkillInfo;
		}
	}

	/// <summary>
	/// Every texture added here is unloaded in OnDisable, so only textures this screen loaded
	/// itself should go in.
	/// </summary>
	private List<Texture2D> _loadedImages = new List<Texture2D>();
	private Texture2D _defaultImage;
	public Texture2D DefaultImage
	{
		get
		{
			if (_defaultImage == null)
			{
				_defaultImage = Resources.Load<Texture2D>("DefaultLoading");
				_loadedImages.Add(_defaultImage);
			}
			return _defaultImage;
		}
		set
		{
			_defaultImage = value;
		}
	}

	private Texture2D[] _cartoonImages;
	public Texture2D[] CartoonImages
	{
		get
		{
			if (_cartoonImages == null)
			{
				// The count is read once. Later changes to LoadingCartoonImageCount do not resize
				// the cached array.
				_cartoonImages = new Texture2D[G.GameSettings.LoadingCartoonImageCount];
				for (int i = 0; i < G.GameSettings.LoadingCartoonImageCount; ++i)
				{
					// The name uses a 1-based, two-digit number: i = 0 loads LoadingCartoon_01 and
					// i = 11 loads LoadingCartoon_12.
					_cartoonImages[i] = Resources.Load<Texture2D>(string.Format("LoadingCartoon_{0:00}", i + 1));
					_loadedImages.Add(_cartoonImages[i]);
				}
			}
			return _cartoonImages;
		}
	}

    protected void Awake() {
		Accessor.CharacterInfo_LeaderSkillText.text = Nls.Str("리더효과");
		Accessor.CharacterInfo_SkillText.text = Nls.Str("스킬");
    }


	protected void OnEnable() {
		// Each enable starts with tip image, tip label and status label hidden; the setters below
		// turn them back on.
		Accessor.TipImage.gameObject.SetActive(false);
		Accessor.TipLabel.gameObject.SetActive(false);
		Accessor.ProgressBar_StatusLabel.gameObject.SetActive(false);

		VersionIndicator.gameObject.SetActive(true);
	}

	protected void OnDisable() {
		foreach (Texture2D loadedTexture in _loadedImages)
		{
			Resources.UnloadAsset(loadedTexture);
		}
		_loadedImages.Clear();
	}
	
	private float _targetPercentage;
	private float _progressPercentage;
	private float _progressDuration;

    protected void Update()
    {
	    // Only moves forward: if the bar is at or above the target, or no duration was given, it
	    // stays put.
	    if (_progressDuration > 0f && Accessor.ProgressBar.value < _targetPercentage)
	    {
			// The step covers the span set in SetPercentage spread evenly over the duration in
			// unscaled time, so it also advances while timeScale is zero. For example,
			// SetPercentage(0.2, 0.6, 2) adds 0.4 over 2 s, which is 0.1 per 0.5 s frame, clamped
			// at 0.6.
			float percentage = Mathf.Min(Accessor.ProgressBar.value + ( Time.unscaledDeltaTime / _progressDuration * _progressPercentage ), _targetPercentage);

			Accessor.ProgressBar.value = percentage;
			Accessor.ProgressBar_PercentLabel.text = string.Format("{0:F0}%", percentage * 100f);
		}
    }
        

	public void EnableStatusMessage()
	{
		Accessor.ProgressBar_StatusLabel.gameObject.SetActive(true);
	}

	public void DisableStatusMessage()
	{
		Accessor.ProgressBar_StatusLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// 기본 이미지를 출력.
	/// </summary>
	public void SetDefaultImage()
	{
		Accessor.CharacterInfo.SetActive(false);
		Accessor.TipImage.gameObject.SetActive(true);
		Accessor.TipImage.mainTexture = DefaultImage;
	}

	public void SetCartoonImage(int index)
	{
		Accessor.CharacterInfo.SetActive(false);
		Accessor.TipImage.gameObject.SetActive(true);
		// The index wraps, so with 5 images index 7 shows the third one. The index must be
		// non-negative and the image count above zero.
		Accessor.TipImage.mainTexture = CartoonImages[index % CartoonImages.Length];
	}

    /// <summary>
    /// Character, FullScreenImage 타입 이미지를 출력.
    /// </summary>
	public void SetTipImageInfo(LoadingTipDescriptor imageInfo)
	{
		Accessor.TipImage.gameObject.SetActive(true);
		// Returns at once; the image appears when the coroutine's load finishes.
		StartCoroutine( ProcessSetTipImageInfo(imageInfo) );
	}

	private IEnumerator ProcessSetTipImageInfo(LoadingTipDescriptor imageInfo)
	{
		if (imageInfo.Type == LoadingTipType.Character)
		{
			yield return StartCoroutine( ProcessSetTipCharacter(imageInfo) );
			yield break;
		}
		yield return StartCoroutine( ProcessSetTipImage(imageInfo) );
	}

	private IEnumerator ProcessSetTipImage(LoadingTipDescriptor imageInfo)
	{
		Accessor.CharacterInfo.SetActive(false);
		// Cleared first so the previous tip is not shown while the new texture loads.
		Accessor.TipImage.mainTexture = null;

		var assetName = "LoadingImage/" + imageInfo.ImageName;
		yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(
			Accessor.TipImage, assetName, false));

		// A failed load leaves the texture null and falls back to the default image. That image is
		// added to the unload list by its own getter.
		if (Accessor.TipImage.mainTexture != null)
		{
			_loadedImages.Add((Texture2D)Accessor.TipImage.mainTexture);
		}
		else
		{
			Accessor.TipImage.mainTexture = DefaultImage;
		}
	}

	private IEnumerator ProcessSetTipCharacter(LoadingTipDescriptor imageInfo)
	{
		// The card stays hidden until every awaited part below is set; it is shown at the end.
		Accessor.CharacterInfo.SetActive(false);

		Character character = Character.Table[imageInfo.CharacterId];
		Accessor.TipImage.mainTexture = null;

		var backgroundRandom = UnityEngine.Random.Range(0, G.GameSettings.LoadingScreenCharacterBackgroundCount - 1);
		var backgroundTextureName = string.Format("LoadingImage/Loading_BG_{0:00}", backgroundRandom);
		yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(
			Accessor.CharacterInfo_Background, backgroundTextureName, true));

		// 배경 속성 이미지 이펙트
		switch (character.Element)
		{
			case CharacterElement.Red: Accessor.CharacterInfo_BackgroundElement.color = new Color(0.7f, 0.0f, 0.0f); break;
			case CharacterElement.Green: Accessor.CharacterInfo_BackgroundElement.color = new Color(0.0f, 0.7f, 0.0f); break;
			case CharacterElement.Blue: Accessor.CharacterInfo_BackgroundElement.color = new Color(0.0f, 0.0f, 0.7f); break;
			default: Accessor.CharacterInfo_BackgroundElement.color = new Color(1.0f, 1.0f, 1.0f); break;
		}

		// 캐릭터 정보
		Accessor.CharacterInfo_NamePrefix.text = imageInfo.NamePrefix;
		Accessor.CharacterInfo_Name.text = imageInfo.Name;
		Accessor.CharacterInfo_Description.text = imageInfo.Description;

		UiUtility.SetStarGradeInfoLeft(Accessor.CharacterInfo_StarsRoot.gameObject, Accessor.CharacterInfo_StarImageTemplate.gameObject, character.Grade, 40f);

		// 캐릭터 일러스트레이션
		var characterPortrait = Accessor.CharacterInfo_CharacterPortrait;
		characterPortrait.Scale = imageInfo.CharacterScale;
		// The callback runs when the portrait finishes loading, which may be after the card has
		// been shown.
		characterPortrait.SetCharacterAsync(character.Id, (portrait) =>
		{
			portrait.Spine.depth = 11003;
			Vector2 characterPortraitPositionOffset = G.GameSettings.LoadingScreenCharacterPortraitPosition + imageInfo.CharacterPositionOffset;
			Utility.SetLocalPositionXY(characterPortrait.transform, characterPortraitPositionOffset.x, characterPortraitPositionOffset.y);
			portrait.PlayAnimation("Idle", loop: true);
		});

		// 캐릭터 리더스킬
		LeaderSkillInfo.SetLeaderSkills(character.LeaderSkills, false);
		// Called after SetLeaderSkills so that the rows it just created get the depth too.
		LeaderSkillInfo.SetDepth(11005);

		// 캐릭터 액티브 스킬 이름
		// 캐릭터 액티브 스킬 설명
		// 캐릭터 액티브 스킬 아이콘
		Accessor.CharacterInfo_ActiveSkillName.gameObject.SetActive(character.ActiveSkill != null);
		Accessor.CharacterInfo_ActiveSkillDesc.gameObject.SetActive(character.ActiveSkill != null);
		Accessor.CharacterInfo_ActiveSkillIcon.gameObject.SetActive(character.ActiveSkill != null);
		
		if (character.ActiveSkill != null)
		{
			Accessor.CharacterInfo_ActiveSkillName.text = character.ActiveSkill.Name;
			Accessor.CharacterInfo_ActiveSkillDesc.text = character.ActiveSkill.GetParameterDescription();

			var skillIconAssetName = string.Format("SkillIcon/{0}", character.ActiveSkillId);
			yield return StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(Accessor.CharacterInfo_ActiveSkillIcon, skillIconAssetName, true));
		}

		// 소환석 획득처 제한 표시
		Accessor.CharacterInfo_GachaOnly.gameObject.SetActive(
			character.BaseCharacter != null &&
			AcquisitionInfo.IsObtainableByRubyGacha(character.BaseCharacter) &&
			!AcquisitionInfo.GetObtainableStages(character.BaseCharacter).Any()
		);

		Accessor.CharacterInfo.SetActive(true);
	}

	public void SetTipMessage(string message)
	{
		Accessor.TipLabel.gameObject.SetActive(true);
		Accessor.TipLabel.text = message ?? string.Empty;
	}

	public void SetPercentage(float percentage, float targetPercentage = 0f, float progressDuration = 0f)
	{
		Accessor.ProgressBar.value = percentage;
		Accessor.ProgressBar_PercentLabel.text = string.Format("{0:F0}%", percentage * 100f);

		_targetPercentage = targetPercentage;
		// Stores the span to cover (target minus start) for Update. A target at or below the start
		// value leaves the bar still.
		_progressPercentage = targetPercentage - percentage;
		_progressDuration = progressDuration;
	}

	public void DeactivateProgressBar()
	{
		Accessor.ProgressBar.gameObject.SetActive(false);
	}

	public void SetStatusLabel(int currentCount, int counterMax, string message = null)
	{
		// Null message gives just the counter: (3, 10) yields "[3 / 10]", while (3, 10, "Loading")
		// yields "Loading [3 / 10]".
		string m = message == null ? string.Empty : message + " ";
		m += string.Format("[{0} / {1}]", currentCount, counterMax);

		Accessor.ProgressBar_StatusLabel.text = m;
	}
}
