/*
 * Runs a two-copy scrolling stage background and a core Spine model shown at the bottom of the
 * screen, whose shakes and colour flashes play as reactions. ProcessLoad must come first. It
 * builds every background, then loads the core model, and only then creates the tween sequences
 * that the hit, heal, fall and restore methods later restart. SetBackground shows one prebuilt
 * background and starts its scroll. ChangeBackground plays a cloud curtain first and then calls
 * SetBackground. Update swaps prop materials by depth for the background that is showing.
 * OnCoreHpChanged picks the core's idle animation and warning guide from the HP ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PathologicalGames;

public class BackgroundController : MonoBehaviour
{
	public GameObject Far;
	public GameObject MidFar;
	public GameObject Mid;
	public GameObject Near;
	public GameObject NearTexture;
	public GameObject Overlay;
	public GameObject Clouds;

	public UITexture[] CloudTextures;
	public UIWidget CoreHpGuide;
	private IHOTweenComponent _hpGuideTweener;
	
	const int MaxWarningLevel = 3;
	/// <summary>
	/// One shake sequence per damage level, indexed by damageLevel in ShowCoreHit. The amplitude is
	/// 3 × 3^level, so 3, 9 and 27 units.
	/// </summary>
	private readonly IHOTweenComponent[] _hitPosTweener = new IHOTweenComponent[3];
	/// <summary>
	/// Tint for each entry of _hitColorTweeners, with alpha 0.8. Index 0 is used by ShowCoreHit, 1
	/// by ShowCoreDefenseHit and 2 by ShowCoreInvincibleHit.
	/// </summary>
	private readonly Color[] _stateColor = new Color[] {
		new Color(1f, 0f, 0f, 0.8f),
		new Color(0.58f, 0.61f, 1f, 0.8f),
		new Color(1f, 0.95f, 0.54f, 0.8f),
	};
	/// <summary>
	/// 0 normal, 1 warn, 2 danger, as derived in OnCoreHpChanged. It selects the idle animation in
	/// SetupNearSpineState.
	/// </summary>
	private int _nearState = 0;	
	private FastSpine _nearSpine;
	/// <summary>
	/// The index doubles as priority: a hit method will not interrupt a colour sequence with a
	/// higher index.
	/// </summary>
	private readonly IHOTweenComponent[] _hitColorTweeners = new IHOTweenComponent[3];
	private IHOTweenComponent _healTweener;

	/// <summary>
	/// Restarted together by ShowCoreFalling: [0] drops ty, [1] shakes tx and writes both to the
	/// core's position, and [2] pulses the core colour.
	/// </summary>
	private IHOTweenComponent[] _fallingTweeners;
	private IHOTweenComponent _restoreTweener;

	/// <summary>
	/// Per background path, entries 0 and 1 are the two scrolling copies that SetBackground indexes
	/// directly. Any later entries are sky renderers moved to other layers.
	/// </summary>
	private readonly Dictionary<string, List<GameObject>> _backgroundObjectTable = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Per background path, one MaterialSet for each distinct PropSolid material name found in
	/// either copy.
	/// </summary>
	private readonly Dictionary<string, List<MaterialSet>> _materialSetTable = new Dictionary<string, List<MaterialSet>>();
	private IHOTweenComponent[] _backgroundScrollTweeners;
	
	private string _currentBackgroundPath;
	/// <summary>
	/// Kept so that the scroll tweeners created by each SetBackground inherit the last scale passed
	/// to SetScrollScale.
	/// </summary>
	private float _scrollScale;

	/// <summary>
	/// Stays null until the first SetBackground; Update does nothing until then.
	/// </summary>
	private List<MaterialSet> _currentMaterialSets = null;

	/// <summary>
	/// Pairs a prop's solid material with a FarBlendVertexColor copy that shares its texture. Items
	/// records which of the two each renderer currently uses.
	/// </summary>
	class MaterialSet
	{
		public Material SolidMaterial;
		public Material BlendMaterial;
		public List<Item> Items;
		public class Item
		{
			/// <summary>
			/// True while the renderer holds BlendMaterial, which Update assigns when the prop is
			/// deeper than z 200.
			/// </summary>
			public bool IsAppearing;
			public Transform Transform;
			public MeshRenderer Renderer;
		}
	}

	public void Awake()
	{
		_scrollScale = 1f;
	}

	/// <summary>
	/// The order matters: InitCoreTweeners and InitCoreHpGuide use the Spine component set by
	/// ProcessLoadCore. When HideBackground is set, no background is built or shown, and
	/// SetScrollScale then returns early.
	/// </summary>
	public IEnumerator ProcessLoad(string[] preloadBackgroundPaths, string backgroundPath, string tankName)
	{
		if (G.GameContext.DevTestMode == null || ! G.GameContext.DevTestMode.HideBackground)
		{
			yield return StartCoroutine(ProcessLoadBackground(preloadBackgroundPaths));
			SetBackground(backgroundPath);
		}
		yield return StartCoroutine(ProcessLoadCore(tankName));

		InitCoreHpGuide();
		InitCoreTweeners();
	}

	/// <summary>
	/// All models are loaded first and built afterwards. Because the dictionary is keyed by path, a
	/// repeated path is built once.
	/// </summary>
	private IEnumerator ProcessLoadBackground(string[] backgroundPaths)
	{
		var backgroundModels = new Dictionary<string, GameObject>();
		foreach (var path in backgroundPaths)
		{
			var request = new ResourceRequest<GameObject> { Id = path };
			yield return StartCoroutine(G.ResourceManager.ProcessLoadStageBackgroundModel(request));
			backgroundModels[path] = request.Result;
		}

		foreach (var model in backgroundModels)
		{
			BuildBackgroundModel(model.Key, model.Value);
		}

		// 背景を一度非表示にする
		foreach (var background in _backgroundObjectTable)
		{
			foreach (var mat in background.Value)
			{
				mat.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each path can be built only once, because Dictionary.Add at the end throws for a path
	/// already present.
	/// </summary>
	private void BuildBackgroundModel(string backgroundPath, GameObject model)
	{
		_materialSetTable[backgroundPath] = new List<MaterialSet>();

		var backgrounds = new List<GameObject>();
		
		// 背景を2つに分け、移動させるために背景を2つ作る
		for (var i = 0; i < 2; i++)
		{
			// Each copy sits under Mid and is turned 180° about Y. SetBackground scrolls the two
			// copies one behind the other.
			var background = UnityEngine.Object.Instantiate(model) as GameObject;
			background.transform.parent = Mid.transform;
			background.transform.localRotation = Quaternion.Euler(0, 180, 0);
			background.layer = LayerMask.NameToLayer("BackgroundMid");
			NGUITools.SetChildLayer(background.transform, background.layer);
			backgrounds.Add(background);
		}

		// 1つ目の背景は遠景、中景、近景に分ける
		for (var i = 0; i < 2; i++)
		{
			var background = backgrounds[i];
			// The renderer list is taken before any reparenting or Destroy, so every child of this
			// copy is still visited.
			foreach (var renderer in background.GetComponentsInChildren<MeshRenderer>())
			{
				var matName = renderer.material.name;

				// 両方にそれぞれ空のオブジェクトがあるので、今いるほうに作成する
				if (matName.StartsWith("SkySolid"))
				{
					// Sky objects exist in both copies. Only the first copy's ones are kept and
					// listed; the second copy's duplicates are destroyed so the sky is not drawn
					// twice and does not scroll.
					if (i == 0)
					{
						renderer.transform.parent = Far.transform;
						renderer.gameObject.layer = LayerMask.NameToLayer("BackgroundFar");
						backgrounds.Add(renderer.gameObject);
					}
					else
					{
						Destroy(renderer.gameObject);
					}
				}
				// BlendMaterial
				else if (matName.StartsWith("SkyBlend"))
				{
					if (i == 0)
					{
						GameObject parent = Mid;
						int objectLayer = LayerMask.NameToLayer("BackgroundMid");

						// Sorted by world depth, for example z 30 → Overlay, z 120 → Mid, z 250 →
						// MidFar.
						if (renderer.transform.position.z < 50f)
						{
							parent = Overlay;
							objectLayer = LayerMask.NameToLayer("Overlay");
						}
						else if (renderer.transform.position.z > 200f)
						{
							parent = MidFar;
							objectLayer = LayerMask.NameToLayer("BackgroundMidFar");
						}

						// The world position is saved before reparenting and written back after,
						// so the object stays where it was under its new parent.
						var position = renderer.transform.position;
						renderer.transform.parent = parent.transform;
						renderer.transform.position = position;
						renderer.gameObject.layer = objectLayer;

						backgrounds.Add(renderer.gameObject);
					}
					else
					{
						Destroy(renderer.gameObject);
					}
				}
				// 遠景5枚と中景2枚はShaderを動的に変更するのでその対応
				else if (matName.StartsWith("PropSolid"))
				{
					// Props are grouped by material name across both copies. The first renderer
					// seen supplies SolidMaterial, and Update later assigns that same material
					// back to every item in the set.
					var materialSet = _materialSetTable[backgroundPath].FirstOrDefault(m => m.SolidMaterial.name == matName);
					if (materialSet == null)
					{
						materialSet = new MaterialSet();
						materialSet.SolidMaterial = renderer.material;
						materialSet.BlendMaterial = new Material(Shader.Find("Stage/FarBlendVertexColor"));
						materialSet.BlendMaterial.mainTexture = renderer.material.mainTexture;
						materialSet.Items = new List<MaterialSet.Item>();
						_materialSetTable[backgroundPath].Add(materialSet);
					}

					materialSet.Items.Add(new MaterialSet.Item
					{
						IsAppearing = false,
						Transform = renderer.GetComponent<Transform>(),
						Renderer = renderer,
					});
				}
			}
		}

		// The list order is copy 0, copy 1, then any moved sky objects.
		_backgroundObjectTable.Add(backgroundPath, backgrounds);
	}

	/// <summary>
	/// Fire-and-forget; the swap happens after the curtain delay inside the coroutine.
	/// </summary>
	public void ChangeBackground(string backgroundPath, bool skipWave = false)
	{
		StartCoroutine (ProcessChangeBackground (backgroundPath,skipWave));
	}

	private IEnumerator ProcessChangeBackground(string backgroundPath, bool skipWave = false)
	{
		// カーテンの演出でちょうど良い速度
		var duration = 1.3f;
		var eachDelay = 0.1f;
		var alphaStartDelay = 0.25f;
		var alphaStartDuration = 0.5f;
		var alphaEndDelay = 0.6f;
		var alphaEndDuration = 0.3f;

		var easeType = EaseType.EaseInOutQuart;
		var delay = 0.7f;
		var count = 4; // 最大4枚まで
		var startPosition = new Vector3(0, 800);
		var vectors1 = new [] {
			new Vector3(0, 500),
			new Vector3(-100, 0),
			new Vector3(-400, -100),
			new Vector3(-900, -200),
			new Vector3(-1300, -400),
		};

		// _currentBackgroundPath changes only when SetBackground runs after the delay, so this
		// check compares against the background already showing, not one still pending.
		if (_currentBackgroundPath == backgroundPath)
		{
			// 同じ背景には変更しない
			yield break;
		}

		if (vectors1.Length == 0)
		{
			// フェールセーフ
			yield break;
		}

		if (skipWave)
		{
			duration *= G.GameSettings.EndlessCloudsSkipFactor;
			eachDelay *= G.GameSettings.EndlessCloudsSkipFactor;
			alphaStartDelay *= G.GameSettings.EndlessCloudsSkipFactor;
			alphaStartDuration *= G.GameSettings.EndlessCloudsSkipFactor;
			alphaEndDelay *= G.GameSettings.EndlessCloudsSkipFactor;
			alphaEndDuration *= G.GameSettings.EndlessCloudsSkipFactor;
			delay *= G.GameSettings.EndlessCloudsSkipFactor;
		}

		Clouds.gameObject.SetActive(true);

		// i steps 0, 2, 4, 6, giving four cloud pairs that use textures i and i+1 modulo the array
		// length. With fewer than eight textures, pairs share objects and later tweens on them
		// overlap earlier ones.
		for (var i = 0; i < count * 2; i += 2)
		{
			var cloudLeft = CloudTextures [i % CloudTextures.Length];
			var cloudRight = CloudTextures [(i + 1) % CloudTextures.Length];
			cloudLeft.gameObject.SetActive(true);
			cloudRight.gameObject.SetActive(true);
			cloudLeft.transform.localPosition = startPosition;
			cloudRight.transform.localPosition = startPosition;
			cloudLeft.alpha = 0.0f;
			cloudRight.alpha = 0.0f;

			// A copy mirrored in x, so the right cloud follows the left cloud's curve reflected.
			// Vector3 is a struct, so vectors1 itself is left unchanged.
			var vectors2 = vectors1.ToArray();
			for (var j = 0; j < vectors2.Length; j++)
			{
				vectors2[j].x = -vectors2[j].x;
			}

			var path1 = new PlugVector3Path(vectors1, PathType.Curved);
			var path2 = new PlugVector3Path(vectors2, PathType.Curved);

			// Pair n = i/2 is offset by n × eachDelay. Pair 2, for example, starts moving at 0.2
			// s, fades in from 0.45 s and fades out from 0.8 s.
			var delay2 = (i * 0.5f) * eachDelay + alphaStartDelay;
			TweenUtility.TweenTo(cloudLeft, "alpha", 1.0f, alphaStartDuration, false, delay2);

			delay2 = (i * 0.5f) * eachDelay + alphaStartDelay;
			TweenUtility.TweenTo(cloudRight, "alpha", 1.0f, alphaStartDuration, false, delay2);

			delay2 = (i * 0.5f) * eachDelay;
			TweenUtility.TweenTo(cloudLeft.transform, "localPosition", path1, duration, false, delay2, 1, LoopType.Restart, true, easeType);

			delay2 = (i * 0.5f) * eachDelay;
			TweenUtility.TweenTo(cloudRight.transform, "localPosition", path2, duration, false, delay2, 1, LoopType.Restart, true, easeType);

			delay2 = (i * 0.5f) * eachDelay + alphaEndDelay;
			TweenUtility.TweenTo(cloudLeft, "alpha", 0.0f, alphaEndDuration, false, delay2);

			delay2 = (i * 0.5f) * eachDelay + alphaEndDelay;
			TweenUtility.TweenTo(cloudRight, "alpha", 0.0f, alphaEndDuration, false, delay2);
		}

		// The swap happens at 0.7 s, while the later cloud pairs are still opaque and hide the
		// change.
		yield return new WaitForSeconds(delay);

		SetBackground(backgroundPath);
	}

	/// <summary>
	/// backgroundPath must already be built by ProcessLoadBackground, or the table indexer throws.
	/// </summary>
	public void SetBackground(string backgroundPath)
	{
		// 前の背景の削除
		if (!string.IsNullOrEmpty(_currentBackgroundPath))
		{
			foreach (var background in _backgroundObjectTable[_currentBackgroundPath])
			{
				background.SetActive(false);
			}
			foreach (var materialSet in _materialSetTable[_currentBackgroundPath])
			{
				foreach (var item in materialSet.Items)
				{
					item.Renderer.gameObject.SetActive(false);
				}
			}

			// The old scroll tweens are killed because new ones are created below for the new
			// background.
			foreach (var t in _backgroundScrollTweeners)
			{
				t.Kill();
			}
		}

		// 新しい背景を設定
		_currentBackgroundPath = backgroundPath;

		// 背景の往復をスタートさせる
		_backgroundScrollTweeners = new IHOTweenComponent[2];
		var duration = G.GameSettings.BackgroundScrollDuration;
		for (var i = 0; i < 2; i++)
		{
			var background = _backgroundObjectTable[backgroundPath][i];
			background.transform.localPosition = new Vector3(0, 0, 900f);
			// Loops forever from z 900 to z -900. Copy 0 is jumped half a loop ahead below, so the
			// two copies stay half a cycle apart and one follows the other.
			var tween = TweenUtility.TweenTo(background.transform, "localPosition", new Vector3(0, 0, -900f), duration, false, 0f, -1, LoopType.Restart, true);
			if (i == 0)
			{
				tween.GoTo(duration * 0.5f);
			}
			_backgroundScrollTweeners[i] = tween;
		}

		for (var i = 0; i < _backgroundObjectTable[backgroundPath].Count; i++)
		{
			_backgroundObjectTable[backgroundPath][i].SetActive(true);
		}

		foreach (var materialSet in _materialSetTable[_currentBackgroundPath])
		{
			foreach (var item in materialSet.Items)
			{
				item.Renderer.gameObject.SetActive(true);
			}
		}
		_currentMaterialSets = _materialSetTable[_currentBackgroundPath];

		// Applies the remembered scroll speed to the newly created tweeners.
		SetScrollScale(_scrollScale);
	}
	
	private IEnumerator ProcessLoadCore(string coreName)
	{
		var path = string.Format("TankSpine/{0}/ModelTank", coreName);
		var request = new ResourceRequest<SkeletonDataAsset> { Id = path };
		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModel(request, false));
		// If the model fails to load, _nearSpine stays unset and no position or scale is applied.
		if (request.Result != null)
		{
			var spine = NearTexture.GetComponent<FastSpine>() ?? NearTexture.AddComponent<FastSpine>();
			spine.Load(request.Result);
			_nearSpine = spine;

			// Spineの16/32xアセットの座標スケールを合わせるオマジナイ
			var textureSize = new Vector2(1024f, 182f); // atlas.imageOriginalWidth, atlas.imageOriginalHeight
			var expectSize = new Vector2(1344f, 240f); // offset.width, offset.height
			NearTexture.transform.localPosition = new Vector3(0, -(G.UiManager.Height * 0.5f + 20f));
			// Scales by 1344/1024 = 1.3125 in x and 240/182 ≈ 1.319 in y. The model sits half the
			// UI height plus 20 below centre.
			NearTexture.transform.localScale = new Vector3(expectSize.x / textureSize.x, expectSize.y / textureSize.y, 1f);
			SetupNearSpineState();
		}
	}	
	
	private void InitCoreHpGuide()
	{
		CoreHpGuide.gameObject.SetActive(false);
		CoreHpGuide.alpha = 0f;
		// An endless 1 s yoyo of the guide's alpha between 0 and 1. OnCoreHpChanged restarts or
		// pauses it.
		_hpGuideTweener = TweenUtility.TweenTo(CoreHpGuide, "alpha", 1f, 1f, false, 0f, -1, LoopType.Yoyo, true, EaseType.Linear, true);
	}

	protected void Update()
	{
		if (_currentMaterialSets == null) return;

		foreach(var materialSet in _currentMaterialSets)
		{
			foreach (var item in materialSet.Items)
			{
				// The IsAppearing flag means the material is reassigned only when a prop crosses z
				// 200, not every frame.
				if (item.Transform.position.z > 200f)
				{
					if (! item.IsAppearing)
					{
						item.Renderer.material = materialSet.BlendMaterial;
						item.IsAppearing = true;
					}
				}
				else if (item.IsAppearing)
				{
					item.Renderer.material = materialSet.SolidMaterial;
					item.IsAppearing = false;
				}
			}
		}
	}

	private void InitCoreTweeners()
	{
		var nearTf = NearTexture.transform;
		var initPos = nearTf.localPosition;

		// POS
		for (var i = 0; i < MaxWarningLevel; i++)
		{
			// f = 3 × 3^i gives 3, 9 and 27. Each sequence moves the core down f, up 2f and down f
			// again, a net change of zero, and plays twice.
			var ratio = Mathf.Pow(3f, i);
			var f = 3f * ratio;

			Utility.SetLocalPositionX(nearTf, 0f);	// shake時に初期化
			var seq = new Sequence(new SequenceParms().AutoKill(false).Loops(2));
			seq.Append(TweenUtility.TweenTo(nearTf, "localPosition", Vector3.down * f, 0.03f, true));				// 15%
			seq.Append(TweenUtility.TweenTo(nearTf, "localPosition", Vector3.down * -f * 2f, 0.06f, true));	// 30%
			seq.Append(TweenUtility.TweenTo(nearTf, "localPosition", Vector3.down * f, 0.03f, true));				// 15%
			// Completed at once so it sits finished until Restart. Its isComplete flag is what
			// ShowCoreHit tests.
			seq.Complete();
			_hitPosTweener[i] = seq;
		}

		// COLOR
		for (var i = 0; i < _hitColorTweeners.Length; i++)
		{
			// A 0.06 s flash into the tint, then 0.18 s back to its transparent form.
			_hitColorTweeners[i] = CreateColorSequence(_stateColor[i], 0.06f, 0.17999999f);	// 15%
		}
		_healTweener = CreateColorSequence(new Color(1f, 1f, 0.3f, 0.8f), 0.2f, 1.2f);	// yellow

		// DAMAGE
		{
			_fallingTweeners = new IHOTweenComponent[3];
			// ほぼほぼWALL_FALLING_DURATION時に終了

			var tx = new TweenObject<float>();
			var ty = new TweenObject<float>();
			// Drops ty to -170 over 4 s, easing in.
			_fallingTweeners[0] = TweenUtility.TweenTo(ty, "Value", -170f, 4.0f, false, 0f, 1, LoopType.Restart, false, EaseType.EaseInQuart, true);

			// ceil(33.333336) = 34 loops of a 0.12 s cycle, about 4.08 s. Every update writes
			// initPos + (tx, ty), so the drop and the sideways shake combine.
			var setPositionTweener = new Sequence(
				new SequenceParms().AutoKill(false).Loops(Mathf.CeilToInt(33.333336f)).OnUpdate(()=> {
					// 実際は毎回更新でなくてもいい
					nearTf.localPosition = initPos + new Vector3(tx.Value, ty.Value, 0);
					return;
				})
			);

			var moveRadius = 14;

			// tx moves by moveRadius, then −2 × moveRadius, then moveRadius, for a ±14 sideways
			// shake.
			setPositionTweener.Append(TweenUtility.TweenTo(tx, "Value", (float)(moveRadius), 0.03f, false, 0f, 1, LoopType.Restart));									// 15%
			setPositionTweener.Append(TweenUtility.TweenTo(tx, "Value", (float)(-(moveRadius * 2)), 0.06f, true));
			setPositionTweener.Append(TweenUtility.TweenTo(tx, "Value", (float)(moveRadius), 0.03f, true));

			_fallingTweeners [1] = setPositionTweener;
		}

		// ダメージCOLOR
		{
			//ゆっくりとした明滅
			const float pulseTime = 0.24f;

			const float SpineColorMaxCount = 33.333336f;
			var endColor = new Color(0.97647058823529411764705882352941f, 0.32156862745098039215686274509804f, 0.035294117647058823529411764705882f, 0.0f);

			// ceil(33.333336 × 0.25) = 9 loops of two 0.24 s steps, about 4.32 s. Each loop pulses
			// the colour to opaque and back to alpha 0.
			Sequence flushing = new Sequence(
			                         new SequenceParms().AutoKill(false).Loops(Mathf.CeilToInt(SpineColorMaxCount * 0.25f)));
			flushing.Append(TweenUtility.TweenTo(_nearSpine, "Color", new Color(0.97647058823529411764705882352941f, 0.32156862745098039215686274509804f, 0.035294117647058823529411764705882f), pulseTime));
			flushing.Append(TweenUtility.TweenTo(_nearSpine, "Color", endColor, pulseTime));
			_fallingTweeners[2] = flushing;
		}

		// The core starts 170 below initPos and rises 170 over 1 s. Completing the tween at once
		// leaves the core at initPos, ready for ShowCoreRestore to replay the rise.
		nearTf.localPosition = initPos + new Vector3(0f, -170f, 0f);
		_restoreTweener = TweenUtility.TweenTo(nearTf, "localPosition", new Vector3(0f, 170f, 0f), 1f, true, 0f, 1, LoopType.Restart, false, EaseType.EaseOutBack, true);
		_restoreTweener.Complete();
	}

	/// <summary>
	/// Each call also sets the Spine colour to the target with alpha 0. The sequence fades in over
	/// changeDuration with an exponential ease-out, fades back out over restoreDuration, and is
	/// completed at once so it waits at its end.
	/// </summary>
	private Sequence CreateColorSequence(Color targetColor, float changeDuration, float restoreDuration)
	{
		var clearColor = targetColor;
		clearColor.a = 0.0f;
		_nearSpine.Color = clearColor;

		var seq = new Sequence(new SequenceParms().AutoKill(false));
		seq.Append(TweenUtility.TweenTo(_nearSpine, "Color", targetColor, changeDuration, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutExpo));
		seq.Append(TweenUtility.TweenTo(_nearSpine, "Color", clearColor, restoreDuration));
		seq.Complete();
		return seq;
	}
	
	private void SetupNearSpineState()
	{
		var name = "Idle_A";
		switch (_nearState)
		{
		case 0: name = "Idle_A"; break;
		case 1: name = "Idle_B"; break;
		case 2: name = "Idle_C"; break;
		default: break;
		}
		// Resets the pose before the new looping idle so that bones from the previous animation do
		// not carry over.
		_nearSpine.Skeleton.SetToSetupPose();
		_nearSpine.PlayAnimation(name, true, 1f, 0f, 0f, 0f);
	}
	
	public void OnCoreHpChanged(MonoBehaviour behaviour, float hpRatio)
	{
		// For example, hpRatio 0.25 gives damage 0.75, so state 2. hpRatio 0.5 gives state 1.
		// Exactly 0.3 HP gives damage 0.7, which stays state 1 because the test is strict.
		var damageRatio = 1f - Mathf.Clamp01(hpRatio);
		var state = 0;	// normal
		if (damageRatio > 0.7f) state = 2;	// danger
		else if (damageRatio > 0.3f) state = 1;	// warn
		
		// Runs only on a change of state. The guide pulses only in danger.
		if (_nearState != state)
		{
			switch (state)
			{
			case 0:
			case 1:
				_hpGuideTweener.Pause();
				CoreHpGuide.gameObject.SetActive(false);
				break;
			case 2:
				CoreHpGuide.gameObject.SetActive(true);
				_hpGuideTweener.Restart();
				break;
			default: break;
			}
			
			// The collapse effect runs only when damage worsens, on the caller's behaviour. State
			// is at most 2 here, so phase 3 is not reached from this call.
			if (_nearState < state)
			{
				behaviour.StartCoroutine(ProcessCoreStateChangeEffect(state));
			}

			_nearState = state;
			SetupNearSpineState();
		}
	}

	public void OnCoreDefeated()
	{
		// Stops the pulse and leaves the guide fully opaque.
		_hpGuideTweener.Pause();
		CoreHpGuide.gameObject.SetActive(true);
		CoreHpGuide.alpha = 1f;
	}

	public void SetScrollScale(float scale)
	{
		if (_backgroundScrollTweeners == null) return;

		_scrollScale = scale;

		// timeScale multiplies playback speed, so 2 scrolls twice as fast.
		foreach (var t in _backgroundScrollTweeners)
		{
			t.timeScale = scale;
		}
	}

	public static IEnumerator ProcessCoreStateChangeEffect(int phase)
	{
		AudioController.Play("WallDamage");

		var effPool = PoolManager.Pools["Particle"];
		var id = string.Format("Tank_Collapse_{0}", G.GameContext.TankId);
		var prefab = effPool.prefabs[id].GetComponent<ParticleSystem>();
		var count = 0;
		var scale = 1f;
		var duration = 1.5f;

		// Any phase other than 1 to 3 leaves count at 0, so only the sound plays.
		switch (phase)
		{
		case 1:
			count = 5;
			scale = 1f;
			break;
		case 2:
			count = 8;
			scale = 1.3f;
			break;
		case 3:
			count = 15;
			scale = 1.5f;
			duration = 7f;
			break;
		}

		for (var i = 0; i < count; i++)
		{
			var position = CommonUtil.RandomVector3Range(new Vector3(-70f, 0f, -10f), new Vector3(70f, 0f, 10f));
			var eff = ParticleUtil.Spawn(ParticleCategory.Default, prefab, position, Quaternion.identity, "Near", true);
			ParticleUtil.SetSizeScale(eff, prefab, scale);
			// Spawns are spread evenly, for example 8 over 1.5 s at 0.1875 s apart for phase 2.
			yield return new WaitForSeconds(duration / count);
		}
	}

	void CompleteColorTweeners()
	{
		// Jumps any running colour flash to its end, where the colour is that tint at alpha 0.
		var tweens = this._hitColorTweeners.Where(t => ! t.isComplete);
		foreach (var t in tweens)
		{
			t.Complete();
		}

		this._healTweener.Complete();
	}

	void CompletePosTweeners()
	{
		var tweens = this._hitPosTweener.Where(t => ! t.isComplete);
		foreach(var t in tweens)
		{
			t.Complete();
		}
	}

	public void ShowCoreHit(int damageLevel = 0)
	{
		if (! this._healTweener.isComplete)
		{
			return;
		}
		// Blocked by a running heal, a defense or invincible flash, or a shake at this level or
		// higher. A stronger hit can cut a weaker shake short, but a weaker one cannot.
		if (this._hitColorTweeners.Where((t,i) => i > 0 && !t.isComplete).Any())
		{
			//通常よりも優先順位が高いアニメーションloop中は何もしない
			return;
		}
		if (this._hitPosTweener.Where((t, i) => i >= damageLevel && !t.isComplete).Any())
		{
			//同等以上のレベルのアニメーションloop中は何もしない
			return;
		}

		this.CompleteColorTweeners();

		// Level 0 plays at full speed. Level 2 gives 1/4 speed, stretching the 0.24 s flash to
		// 0.96 s. damageLevel must be 0 to 2 for the index below.
		this._hitColorTweeners[0].timeScale = (1.0f / Mathf.Pow(2.0f, damageLevel));
		this._hitColorTweeners[0].Restart();

		//POS
		this.CompletePosTweeners();
		this._hitPosTweener[damageLevel].Restart();
	}

	public void ShowCoreDefenseHit()
	{
		if (!this._healTweener.isComplete)
		{
			return;
		}
		// Only a running heal or invincible flash blocks this. Any shake is cut short and replaced
		// by the lightest one.
		if (this._hitColorTweeners.Where((t, i) => i > 1 && !t.isComplete).Any())
		{
			return;
		}
		this.CompleteColorTweeners();

		this._hitColorTweeners[1].Restart();

		//POS
		this.CompletePosTweeners();
		this._hitPosTweener[0].Restart();
	}

	public void ShowCoreInvincibleHit()
	{
		if (! this._healTweener.isComplete)
		{
			return;
		}
		// With three colour tweeners no index is above 2, so only a running heal blocks this. It
		// stops any shake and starts none.
		if (this._hitColorTweeners.Where((t, i) => i > 2 && !t.isComplete).Any())
		{
			return;
		}
		this.CompleteColorTweeners();

		this._hitColorTweeners[2].Restart();

		//POS
		this.CompletePosTweeners();
	}

	public void ShowCoreHeal()
	{
		//通常回復
		this.CompleteColorTweeners();

		this._healTweener.Restart();
	}

	public void ShowCoreFalling()
	{
		AudioController.Play("Wall_Collapse");
		// Hit effects and any rise still playing are snapped to their end so they do not fight the
		// falling tweens over position or colour.
		this.CompletePosTweeners();
		this.CompleteColorTweeners();
		this._restoreTweener.Complete();

		foreach(var t in this._fallingTweeners)
		{
			t.Restart();
		}
	}

	public void ShowCoreRestore()
	{
		// Any falling tween still playing is finished first, then the rise is replayed and the
		// danger guide is hidden.
		var tweens = this._fallingTweeners.Where(tweener => !tweener.isComplete);
		foreach (var t in tweens)
		{
			t.Complete();
		}
		this._restoreTweener.Restart();

		this.CoreHpGuide.gameObject.SetActive(false);
	}
}
