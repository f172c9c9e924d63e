using Spine;
using UnityEngine;

// The game's own Spine player for battle characters, monsters, backgrounds and cut scenes: it keeps a skeleton
// and its animation state from a SkeletonDataAsset, advances them every frame and tints them (Color, Alpha).
[RequireComponent(typeof(MeshRenderer))]
public class FastSpine : MonoBehaviour
{
	public SkeletonDataAsset DataAsset;

	private Color _color = Color.white;
	private float _alpha = 1f;
	private float _pauseAt = -1f;
	private float _pauseDuration;
	private float _pauseRemain;

	public Skeleton Skeleton { get; private set; }
	public Spine.AnimationState AnimationState { get; private set; }

	public Color Color
	{
		get { return _color; }
		set { _color = value; ApplyTint(); }
	}

	public float Alpha
	{
		get { return _alpha; }
		set { _alpha = value; ApplyTint(); }
	}

	// A missing asset stands in as a blank skeleton (missing art is a blank placeholder).
	public void Load(SkeletonDataAsset dataAsset)
	{
		if (dataAsset == null)
		{
			G.Logger.WarnFormat("FastSpine({0}): no skeleton data, a blank skeleton stands in", name);
			dataAsset = (SkeletonDataAsset)ScriptableObject.CreateInstance(typeof(SkeletonDataAsset));
		}

		DataAsset = dataAsset;
		Skeleton = new Skeleton(dataAsset.GetSkeletonData(false));
		AnimationState = new Spine.AnimationState(dataAsset.GetAnimationStateData());
		_pauseAt = -1f;
		_pauseRemain = 0f;
		ApplyTint();
		Skeleton.UpdateWorldTransform();
	}

	public bool PlayAnimation(string animationName, bool loop)
	{
		return PlayAnimation(animationName, loop, 1f, 0f, 0f, 0f);
	}

	public bool PlayAnimation(string animationName, bool loop, float timeScale)
	{
		return PlayAnimation(animationName, loop, timeScale, 0f, 0f, 0f);
	}

	// Starts the animation timeSkip seconds in; with a pause duration it holds still updateDelayTime seconds in.
	public bool PlayAnimation(string animationName, bool loop, float timeScale, float timeSkip, float updateDelayTime, float updateDelayDuration)
	{
		var animation = FindAnimation(animationName);
		if (animation == null)
		{
			return false;
		}

		var entry = AnimationState.SetAnimation(0, animation, loop);
		entry.TimeScale = timeScale;
		entry.Time = timeSkip;
		_pauseAt = updateDelayDuration > 0f ? updateDelayTime : -1f;
		_pauseDuration = updateDelayDuration;
		_pauseRemain = 0f;
		return true;
	}

	// Queues the animation after the current one (delay as Spine counts it).
	public bool AddAnimation(string animationName, bool loop, float delay, float timeScale)
	{
		if (FindAnimation(animationName) == null)
		{
			return false;
		}

		var entry = AnimationState.AddAnimation(0, animationName, loop, delay);
		entry.TimeScale = timeScale;
		return true;
	}

	// The skeleton's extent in local space, from its region attachments; a unit box when it has none.
	public Bounds GetBounds()
	{
		var bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one);
		if (Skeleton == null)
		{
			return bounds;
		}

		var vertices = new float[8];
		var min = new Vector2(float.MaxValue, float.MaxValue);
		var max = new Vector2(float.MinValue, float.MinValue);
		foreach (var slot in Skeleton.DrawOrder)
		{
			var region = slot.Attachment as RegionAttachment;
			if (region == null)
			{
				continue;
			}

			region.ComputeWorldVertices(Skeleton.X, Skeleton.Y, slot.Bone, vertices);
			for (var i = 0; i < vertices.Length; i += 2)
			{
				min = new Vector2(Mathf.Min(min.x, vertices[i]), Mathf.Min(min.y, vertices[i + 1]));
				max = new Vector2(Mathf.Max(max.x, vertices[i]), Mathf.Max(max.y, vertices[i + 1]));
			}
		}

		if (min.x <= max.x)
		{
			bounds = new Bounds((Vector3)((min + max) * 0.5f), (Vector3)(max - min));
		}
		return bounds;
	}

	protected void Awake()
	{
		if (Skeleton == null && DataAsset != null)
		{
			Load(DataAsset);
		}
	}

	protected void Update()
	{
		if (AnimationState == null)
		{
			return;
		}

		var delta = Time.deltaTime;
		if (_pauseRemain > 0f)
		{
			_pauseRemain -= delta;
			return;
		}

		var current = AnimationState.GetCurrent(0);
		if (_pauseAt >= 0f && current != null && current.Time >= _pauseAt)
		{
			_pauseAt = -1f;
			_pauseRemain = _pauseDuration;
			return;
		}

		AnimationState.Update(delta);
		AnimationState.Apply(Skeleton);
		Skeleton.Update(delta);
		Skeleton.UpdateWorldTransform();
	}

	private Spine.Animation FindAnimation(string animationName)
	{
		if (Skeleton == null)
		{
			Load(DataAsset);
		}
		return string.IsNullOrEmpty(animationName) ? null : Skeleton.Data.FindAnimation(animationName);
	}

	private void ApplyTint()
	{
		if (Skeleton != null)
		{
			Skeleton.R = _color.r;
			Skeleton.G = _color.g;
			Skeleton.B = _color.b;
			Skeleton.A = _color.a * _alpha;
		}
	}
}
