// Stand-in for the Spine runtime (spine-csharp, namespace Spine) and spine-unity's SkeletonDataAsset/AtlasAsset:
// skeletons, slots, bones, timelines and animation tracks keep their state and timing; nothing is drawn.
// No skeleton art ships, so every SkeletonDataAsset holds blank data that answers each animation asked
// for by name with an empty animation (missing art is a blank placeholder); where a skeleton JSON stands at its
// path in Resources (skeletonJSON), it has that skeleton's slots by name, as the subtitles of a TextSpine need them.
using System.Collections.Generic;
using System.Text.Json;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : ScriptableObject
{
    public AtlasAsset atlasAsset = new AtlasAsset();
    public TextAsset skeletonJSON;
    SkeletonData _data;

    /// <summary>
    /// Unlike spine-unity, which returns null (and logs an error unless quiet is set) when the
    /// atlas or skeleton JSON is missing, this stub always returns its one cached data object,
    /// never reads the atlas and ignores quiet.
    /// </summary>
    public SkeletonData GetSkeletonData(bool quiet)
    {
        if (_data == null)
        {
            _data = new SkeletonData { placeholder = true };
            if (skeletonJSON != null && JsonDocument.Parse(skeletonJSON.text).RootElement.TryGetProperty("slots", out var slots))
            {
                foreach (var slot in slots.EnumerateArray())
                {
                    _data.Slots.Add(new SlotData { Name = slot.GetProperty("name").GetString() });
                }
            }
        }
        return _data;
    }

    public AnimationStateData GetAnimationStateData()
    {
        // A new AnimationStateData with no mix durations is made on every call, whereas
        // spine-unity caches one state data and fills in the asset's mixes.
        return new AnimationStateData(GetSkeletonData(true));
    }
}

public class AtlasAsset : ScriptableObject
{
    public Material[] materials = new Material[0];
}

namespace Spine
{
    public class SkeletonData
    {
        internal bool placeholder;
        public readonly List<BoneData> Bones = new List<BoneData>();
        public readonly List<SlotData> Slots = new List<SlotData>();
        public readonly List<Animation> Animations = new List<Animation>();

        public Animation FindAnimation(string animationName)
        {
            foreach (var a in Animations)
            {
                if (a.name == animationName)
                {
                    return a;
                }
            }
            if (!placeholder || string.IsNullOrEmpty(animationName))
            {
                return null;
            }
            // One second long, so a one-shot play (a movie, a cut) runs its course before it ends.
            var blank = new Animation(animationName, new List<Timeline>(), 1f);
            Animations.Add(blank);
            return blank;
        }

        public void AddAnimation(Animation animation)
        {
            Animations.Add(animation);
        }
    }

    public class BoneData
    {
        public string Name;
    }

    public class SlotData
    {
        public string Name;
        public string AttachmentName;
    }

    public class Animation
    {
        public string name;
        public List<Timeline> timelines;
        public float duration;

        public Animation(string name, List<Timeline> timelines, float duration)
        {
            this.name = name;
            this.timelines = timelines;
            this.duration = duration;
        }

        public string Name
        {
            get { return name; }
        }

        public List<Timeline> Timelines
        {
            get { return timelines; }
        }

        public float Duration
        {
            get { return duration; }
        }
    }

    public interface Timeline
    {
    }

    public abstract class CurveTimeline : Timeline
    {
        public float[] Curves { get; set; }
        public float[] Frames { get; set; }
        protected readonly int entries;

        protected CurveTimeline(int frameCount, int entries)
        {
            this.entries = entries;
            Curves = new float[System.Math.Max(frameCount - 1, 0) * 6];
            Frames = new float[frameCount * entries];
        }

        public int FrameCount
        {
            get { return Frames.Length / entries; }
        }

        public void SetLinear(int frameIndex)
        {
            Curves[frameIndex * 6] = 0f;
        }
    }

    public class TranslateTimeline : CurveTimeline
    {
        public int BoneIndex { get; set; }

        public TranslateTimeline(int frameCount)
            : base(frameCount, 3)
        {
        }

        public void SetFrame(int frameIndex, float time, float x, float y)
        {
            frameIndex *= 3;
            Frames[frameIndex] = time;
            Frames[frameIndex + 1] = x;
            Frames[frameIndex + 2] = y;
        }
    }

    public class ScaleTimeline : TranslateTimeline
    {
        public ScaleTimeline(int frameCount)
            : base(frameCount)
        {
        }
    }

    public class RotateTimeline : CurveTimeline
    {
        public int BoneIndex { get; set; }

        public RotateTimeline(int frameCount)
            : base(frameCount, 2)
        {
        }

        public void SetFrame(int frameIndex, float time, float angle)
        {
            Frames[frameIndex * 2] = time;
            Frames[frameIndex * 2 + 1] = angle;
        }
    }

    public class ColorTimeline : CurveTimeline
    {
        public int SlotIndex { get; set; }

        public ColorTimeline(int frameCount)
            : base(frameCount, 5)
        {
        }

        public void setFrame(int frameIndex, float time, float r, float g, float b, float a)
        {
            frameIndex *= 5;
            Frames[frameIndex] = time;
            Frames[frameIndex + 1] = r;
            Frames[frameIndex + 2] = g;
            Frames[frameIndex + 3] = b;
            Frames[frameIndex + 4] = a;
        }
    }

    public class AttachmentTimeline : Timeline
    {
        public int slotIndex;
        public float[] Frames { get; set; }
        public string[] AttachmentNames { get; set; }

        public AttachmentTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            AttachmentNames = new string[frameCount];
        }

        public int SlotIndex
        {
            get { return slotIndex; }
        }

        public int FrameCount
        {
            get { return Frames.Length; }
        }

        public void setFrame(int frameIndex, float time, string attachmentName)
        {
            Frames[frameIndex] = time;
            AttachmentNames[frameIndex] = attachmentName;
        }
    }

    public class EventTimeline : Timeline
    {
    }

    public class DrawOrderTimeline : Timeline
    {
    }

    public class FFDTimeline : Timeline
    {
    }

    public class Bone
    {
        internal BoneData data;
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float WorldX { get; set; }
        public float WorldY { get; set; }
    }

    public abstract class Attachment
    {
    }

    public class RegionAttachment : Attachment
    {
        public float[] UVs { get; } = new float[8];

        /// <summary>
        /// Every corner gets the same point, x and y plus the bone's world position, so the quad
        /// has no size; the Spine runtime places the four corners from the region's offsets through
        /// the bone's rotation and scale.
        /// </summary>
        public void ComputeWorldVertices(float x, float y, Bone bone, float[] worldVertices)
        {
            for (var i = 0; i < 8; i += 2)
            {
                worldVertices[i] = x + bone.WorldX;
                worldVertices[i + 1] = y + bone.WorldY;
            }
        }
    }

    public class Slot
    {
        public SlotData Data { get; internal set; }
        public Bone Bone { get; internal set; }
        public Attachment Attachment { get; internal set; }
        public float A { get; set; } = 1f;
    }

    public class Skeleton
    {
        readonly List<Bone> _bones = new List<Bone>();
        string _skin;
        float _time;

        public SkeletonData Data { get; private set; }
        public List<Slot> Slots { get; } = new List<Slot>();
        public List<Slot> DrawOrder { get; } = new List<Slot>();
        public float X { get; set; }
        public float Y { get; set; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (var boneData in data.Bones)
            {
                _bones.Add(new Bone { data = boneData });
            }
            foreach (var slotData in data.Slots)
            {
                // Each slot hangs from the first bone, or from a bone of its own when there are no
                // bones, and gets no attachment; the Spine runtime gives each slot the bone its
                // data names and its setup attachment.
                var slot = new Slot { Data = slotData, Bone = _bones.Count > 0 ? _bones[0] : new Bone() };
                Slots.Add(slot);
                DrawOrder.Add(slot);
            }
        }

        public Slot FindSlot(string slotName)
        {
            return Slots.Find(s => s.Data.Name == slotName);
        }

        public Bone FindBone(string boneName)
        {
            return _bones.Find(b => b.data.Name == boneName);
        }

        /// <summary>
        /// Any name is accepted and no attachment changes; the Spine runtime throws
        /// ArgumentException for a skin the data does not have.
        /// </summary>
        public void SetSkin(string skinName)
        {
            _skin = skinName;
        }

        public void SetToSetupPose()
        {
            // Bones go to zero rotation and unit scale rather than their setup values, and the
            // slots get only their alpha reset, not their color or attachment as in the Spine
            // runtime.
            foreach (var bone in _bones)
            {
                bone.Rotation = 0f;
                bone.ScaleX = bone.ScaleY = 1f;
            }
            SetSlotsToSetupPose();
        }

        public void SetSlotsToSetupPose()
        {
            DrawOrder.Clear();
            DrawOrder.AddRange(Slots);
            foreach (var slot in Slots)
            {
                slot.A = 1f;
            }
        }

        public void Update(float delta)
        {
            _time += delta;
        }

        /// <summary>
        /// Empty, so WorldX and WorldY keep whatever was set on them; the Spine runtime computes
        /// each bone's world transform from its parent here.
        /// </summary>
        public void UpdateWorldTransform()
        {
        }
    }

    public class AnimationStateData
    {
        internal SkeletonData SkeletonData { get; private set; }

        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }
    }

    public class TrackEntry
    {
        public bool loop;
        public float time, endTime;
        internal float delay, lastTime = -1f, timeScale = 1f;
        internal TrackEntry next;

        public Animation Animation { get; internal set; }

        public event AnimationState.StartEndDelegate End;

        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        public float Time
        {
            get { return time; }
            set { time = value; }
        }

        public float LastTime
        {
            get { return lastTime; }
            set { lastTime = value; }
        }

        public float TimeScale
        {
            get { return timeScale; }
            set { timeScale = value; }
        }

        internal void OnEnd(AnimationState state, int index)
        {
            if (End != null)
            {
                End(state, index);
            }
        }
    }

    // Tracks play their animations on the clock Update gives them: a looping one runs until replaced, a
    // one-shot one ends (End fires, the track clears) at its end time unless a queued one follows.
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);

        readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        internal AnimationStateData Data { get; private set; }

        public event StartEndDelegate Start;

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new System.ArgumentException("Animation not found: " + animationName);
            }
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = NewEntry(animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null)
            {
                throw new System.ArgumentException("Animation not found: " + animationName);
            }
            var entry = NewEntry(animation, loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            // No mix duration is subtracted from a queued delay as in the Spine runtime, and a
            // negative result is clamped to zero: with delay 0 after a one-second entry, the next
            // starts when the track time reaches 1.
            entry.delay = delay <= 0f ? System.Math.Max(0f, delay + last.endTime) : delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current != null)
            {
                _tracks[trackIndex] = null;
                current.OnEnd(this, trackIndex);
            }
        }

        public void ClearTracks()
        {
            for (var i = 0; i < _tracks.Count; i++)
            {
                ClearTrack(i);
            }
        }

        public void Update(float delta)
        {
            for (var i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null)
                {
                    continue;
                }
                current.lastTime = current.time;
                current.time += delta * current.timeScale;
                if (current.next != null)
                {
                    if (current.time >= current.next.delay)
                    {
                        SetCurrent(i, current.next);
                    }
                }
                else if (!current.loop && current.time >= current.endTime)
                {
                    ClearTrack(i);
                }
            }
        }

        /// <summary>
        /// Empty, so no timeline ever touches the skeleton; the Spine runtime poses bones and slots
        /// from each track's animation here.
        /// </summary>
        public void Apply(Skeleton skeleton)
        {
        }

        static TrackEntry NewEntry(Animation animation, bool loop)
        {
            return new TrackEntry { Animation = animation, loop = loop, endTime = animation.duration };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (_tracks.Count <= index)
            {
                _tracks.Add(null);
            }
            var previous = _tracks[index];
            _tracks[index] = entry;
            if (previous != null)
            {
                previous.OnEnd(this, index);
            }
            if (Start != null)
            {
                Start(this, index);
            }
        }
    }
}
