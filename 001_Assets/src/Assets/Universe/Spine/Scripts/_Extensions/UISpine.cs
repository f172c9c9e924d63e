/*
 * Renders an animated Spine skeleton as an NGUI widget. OnUpdate clears the skeleton and state
 * while the data asset is missing or unloaded. It builds them through Initialize when they don't
 * match the loaded data, then advances them with UpdateSkeleton. OnFill turns each region
 * attachment into a tinted quad, GetBounds measures the same quads, and the animationName setter
 * drives track 0.
 */
using UnityEngine;
using Spine;
using System.Linq;

// An NGUI Widget that renders Spine skeletons.
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NGUI Spine")]
public class UISpine : UIWidget
{
#region Inspector

	public SkeletonDataAsset skeletonDataAsset;

	public Skeleton skeleton;
	public string initialSkinName;

	public bool calculateNormals;
	public bool calculateTangents;

	public bool loop;
	public float timeScale = 1;
	public float scale = 1;

	public AnimationState state;

	public bool ignoreTimeScale;

	#endregion

	#region 初始化

	public bool Initialized
	{
		get
		{
			// Reports true when there is nothing to build, so Initialize does nothing without
			// loaded data.
			if (skeletonDataAsset == null) return true;

			SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
			if (data == null) return true;

			return skeleton != null && skeleton.Data == data;
		}
	}

	public void Clear()
	{
		skeleton = null;
		state = null;

		_animationName = null;
	}

	public void SetData(SkeletonDataAsset data)
	{
		skeletonDataAsset = data;

		// Nulling the skeleton makes Initialized false, which forces a rebuild even for the same
		// asset.
		skeleton = null;
		Initialize();
	}

	public void Initialize()
	{
		if (Initialized) return;

		skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));

		//如果我们指定了皮肤的话
		if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
		{
			skeleton.SetSkin(initialSkinName);
			skeleton.SetSlotsToSetupPose();
		}

		state = new AnimationState(skeletonDataAsset.GetAnimationStateData());

		//如果我们指定了默认动画的话
		if (!string.IsNullOrEmpty(_animationName))
		{
			state.SetAnimation(0, _animationName, loop);
		}

		//refresh
		UpdateSkeleton(0);

		// Assigned to the field directly, which skips the material setter's RemoveFromPanel and
		// MarkAsChanged.
		this._material = skeletonDataAsset.atlasAsset.materials.FirstOrDefault();

		if (panel != null)
		{
			panel.Refresh();
		}
	}

	#endregion

	#region 动画控制

	// 不需要发送通知, 也不需要播放的情况
	public string _animationName;
	public string animationName
	{
		get
		{
			if(state == null)
			{
				return null;
			}

			// Reads the track that is actually playing, which can differ from _animationName.
			var track = state.GetCurrent(0);
			return track == null ?  null : track.Animation.Name;
		}
		set
		{
			// Ignored before Initialize; to choose the animation that starts then, assign
			// _animationName directly.
			if(state == null)
			{
				return;
			}

			// 动画没有切换
			if(_animationName == value)
			{
				// there is animation, but the stop animation was called
				if(!string.IsNullOrEmpty(value) && state.GetCurrent(0)==null)
				{
					// Same name but an empty track: restart the animation without resetting the
					// pose.
					state.SetAnimation(0, _animationName, loop);
				}
			}
			else
			{
				_animationName = value;
				if(string.IsNullOrEmpty(value))
				{
					//Stop the animation
					state.ClearTrack(0);
				}
				else
				{
					state.SetAnimation(0, value, loop);
				}
				//Init to pos 0
				skeleton.SetToSetupPose();

				// Poses at time zero so the new animation shows its first frame at once.
				UpdateSkeleton(0);
			}
		}
	}

	#endregion

#region 执行期

	//Every update
	public virtual void UpdateSkeleton(float deltaTime)
	{
		// The order matters: advance the state, apply it, then compute world transforms, which
		// OnFill and GetBounds read. Example: deltaTime 0.016 with timeScale 2 advances 0.032, and
		// timeScale 0 freezes the animation.
		state.Update(deltaTime * timeScale);
		state.Apply(skeleton);
		skeleton.Update(deltaTime * timeScale);
		skeleton.UpdateWorldTransform();
	}

	#endregion

	#region 渲染相关

	protected override void OnUpdate()
	{
		base.OnUpdate();
		// Geometry is rebuilt on every update because the bones move.
		this.mChanged=true;

		//未指定数据
		if (skeletonDataAsset == null)
		{
			Clear();
			return;
		}

		//数据未加载
		SkeletonData sd = skeletonDataAsset.GetSkeletonData(false);
		if (sd == null)
		{
			Clear();
			return;
		}

		//动态重新reset
		if (skeleton == null || skeleton.Data != sd)
		{
			Initialize();
		}

		//更新骨骼
		UpdateSkeleton(ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime);
	}

	Material _material;
	/// <summary>
	/// Removing the widget from the panel first lets NGUI regroup it under the new material.
	/// </summary>
	public override Material material { get { return _material; } set { if (_material != value) { RemoveFromPanel(); _material = value; MarkAsChanged(); } } }

	Color _color = Color.clear;
	public Color TintColor { get { return _color; } set { if (_color != value) { _color = value; MarkAsChanged(); } } }

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color> cols)
	{
		if (skeleton == null)
		{
			return;
		}

		var drawOrder = skeleton.DrawOrder;
		float ox=0,oy=0;
		float sx=scale,sy=scale;

		float skeletonA=skeleton.A*finalAlpha;
		Color32 slotColor=_color;
		// Repacks the tint: r keeps its high nibble and takes b's high nibble as its low nibble,
		// and b takes alpha. For example, r 0xAB and b 0xCD give r 0xAC. Alpha itself is
		// overwritten per slot.
		slotColor.r = (byte)((slotColor.r & 0xf0) | (slotColor.b >> 4));
		slotColor.b = slotColor.a;
		Color slotC=slotColor;

		for (int i = 0, j = drawOrder.Count; i < j; i++)
		{
			var slot = drawOrder[i];

			var regionAttachment = slot.Attachment as RegionAttachment;
			if (regionAttachment==null)
				continue;

			float[] verticles = new float[8];
			regionAttachment.ComputeWorldVertices(skeleton.X, skeleton.Y, slot.Bone, verticles);

			// Each later slot in draw order is placed 0.01 further along negative z.
			float z = -i * 0.01f;

			verts.Add(new Vector3(sx*verticles[0]+ox,sy*verticles[1]+oy, z));
			verts.Add(new Vector3(sx*verticles[2]+ox,sy*verticles[3]+oy, z));
			verts.Add(new Vector3(sx*verticles[4]+ox,sy*verticles[5]+oy, z));
			verts.Add(new Vector3(sx*verticles[6]+ox,sy*verticles[7]+oy, z));

			// Alpha is skeleton alpha times the widget's finalAlpha times slot alpha; the slot's
			// RGB is not used.
			slotC.a = skeletonA * slot.A;

			cols.Add(slotC);
			cols.Add(slotC);
			cols.Add(slotC);
			cols.Add(slotC);

			var uv = regionAttachment.UVs;
			uvs.Add(new Vector2(uv[0], uv[1]));
			uvs.Add(new Vector2(uv[2], uv[3]));
			uvs.Add(new Vector2(uv[4], uv[5]));
			uvs.Add(new Vector2(uv[6], uv[7]));
		}
	}

	public Bounds GetBounds()
	{
		if (skeleton == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		var drawOrder = skeleton.DrawOrder;

		// With no region attachments the extents stay 0, which gives a zero-size box at the
		// origin.
		float minX=0, minY=0, maxX=0, maxY=0;
		bool hasVertices = false;
		for(int i=0; i<drawOrder.Count; i++)
		{
			var slot = drawOrder[i];

			var regionAttachment = slot.Attachment as RegionAttachment;
			if (regionAttachment==null)
				continue;

			float[] vertices = new float[8];
			regionAttachment.ComputeWorldVertices(skeleton.X, skeleton.Y, slot.Bone, vertices);

			if (!hasVertices)
			{
				minX = maxX = vertices[0];
				minY = maxY = vertices[1];
				hasVertices = true;
			}

			for (int ii = 0; ii < 4; ii++)
			{
				var x = vertices[ii*2];
				var y = vertices[ii*2 + 1];

				minX = Mathf.Min(x, minX);
				maxX = Mathf.Max(x, maxX);
				minY = Mathf.Min(y, minY);
				maxY = Mathf.Max(y, maxY);
			}
		}

		// Scale is applied after the extents are found. Example: x from -10 to 30 with scale 0.5
		// gives a center of 5 and a width of 20.
		minX = scale * minX;
		maxX = scale * maxX;
		minY = scale * minY;
		maxY = scale * maxY;

		var center = new Vector3((maxX+minX)/2, (maxY+minY)/2, 0);
		var size = new Vector3(maxX-minX, maxY-minY, 0);
		return new Bounds(center, size);
	}

#endregion

}
