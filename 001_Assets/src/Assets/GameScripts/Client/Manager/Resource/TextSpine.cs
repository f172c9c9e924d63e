/*
 * Loads a Spine skeleton and overlays NGUI text labels on the slots listed in a companion JSON
 * subtitle file, then keeps each label following its slot every frame. ProcessLoad is a coroutine:
 * it waits for the skeleton asset and reads the JSON at the spine path plus "Strings". It then
 * sets up the UISpine and calls SetSubtitles to build the labels. Play starts an animation and can
 * swap label text by slot name. Update copies each slot's alpha and bone transform onto its label.
 * Play with parameters needs ProcessLoad to have finished, because the label map is filled there.
 */
using Core;
using Core.Utility;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TypeAlias;
using UnityEngine;

public class TextSpine : MonoBehaviour
{
    public enum Font
    {
        Normal = 0,
        Number = 1
    }

    public class Outline
    {
        public float Width;
        public Color Color;
    }

    public class Subtitle
    {
        public string SlotName;
        public Font FontType;
        public string Text;
        public bool Italic;
        public int Width;
        public int Height;
        public int FontSize;
        public int SpacingX;
        public Color FontColor;
        public Color GradientTop;
        public Color GradientBottom;
        public Outline Outline;
    }

    /// <summary>
    /// Maps slot names to subtitle definitions. ProcessLoad assigns it and never leaves it null,
    /// because it assigns an empty dictionary when no JSON is read.
    /// </summary>
    private Dictionary<string, Subtitle> _subtitleTextMap;
    /// <summary>
    /// Maps slot names to the labels SetSubtitles created for them. Play indexes it directly, so a
    /// parameter key with no label throws.
    /// </summary>
    private readonly Dictionary<string, UILabel> _subtitleLabelMap = new Dictionary<string, UILabel>();

    public UISpine Spine;

    public GameObject Subtitles;
    public GameObject SubtitleTemplate;

    public UnityEngine.Font NormalFont;
    public UnityEngine.Font NumberFont;

    public int Depth;
    public float Scale;

    public UIWidget Widget
    {
        get { return GetComponent<UIWidget>(); }
    }

    public IEnumerator ProcessLoad(string spinePath)
    {
        var subtitlesMap = new Dictionary<string, Subtitle>();
        var arg = new ResourceRequest<SkeletonDataAsset> {Id = spinePath};

        yield return G.ResourceManager.StartCoroutine(G.ResourceManager.ProcessLoadSpineModel(arg, false));

        var spineModel = arg.Result;

        var subtitles = ResourceManager.LoadJsonData<Subtitle[]>(spinePath + "Strings");
        if (subtitles != null)
        {
            subtitlesMap = new Dictionary<string, Subtitle>();
            foreach (var subtitle in subtitles)
            {
                // For duplicate slot names, only the first entry is kept.
                if (subtitlesMap.ContainsKey(subtitle.SlotName))
                {
                    Debug.LogWarning("Duplicated SlotName: " + subtitle.SlotName);
                    continue;
                }

                subtitlesMap.Add(subtitle.SlotName, subtitle);
            }
        }

        _subtitleTextMap = subtitlesMap;

        Spine.depth = Depth;
        Spine.scale = Scale;
        Spine.SetData(spineModel);

        SetSubtitles();
    }

    public void Initialize()
    {
        Spine.Initialize();
    }

    public void Play(string animationName, Dictionary<string, string> parameters = null)
    {
        Spine.animationName = null;
        Spine.animationName = animationName;

        if (parameters != null)
        {
            foreach (var parameter in parameters)
            {
                _subtitleLabelMap[parameter.Key].text = parameter.Value;
            }
        }
    }

    private void SetSubtitles()
    {
        if (_subtitleTextMap == null)
        {
            return;
        }

        // Destroys labels from an earlier load before rebuilding, so reloading does not stack
        // copies.
        Utility.DestroyChildAll(Subtitles);
        _subtitleLabelMap.Clear();

        // Walks the skeleton's slots rather than the definitions, so entries that name no existing
        // slot get no label.
        foreach (var slot in Spine.skeleton.Slots)
        {
            Subtitle subtitle;
            if (_subtitleTextMap.TryGetValue(slot.Data.Name, out subtitle))
            {
                var obj = NGUITools.AddChild(Subtitles, SubtitleTemplate);

                var label = obj.GetComponentsInChildren<UILabel>(true).First();
                // One above the spine's depth so the text draws over the skeleton.
                label.depth = Spine.depth + 1;

                // The holder keeps the bone's rotation at creation, negated, while Update sets the
                // label to the current rotation. For example, a bone at 30 that later turns to 45
                // gives a holder at -30 and a label at 45, for a net 15.
                obj.transform.localRotation = Quaternion.Euler(0, 0, -slot.Bone.Rotation);

                switch (subtitle.FontType)
                {
                    case Font.Normal:
                        label.ambigiousFont = NormalFont;
                        break;
                    case Font.Number:
                        label.ambigiousFont = NumberFont;
                        break;
                }

                label.text = subtitle.Text.Str();

                label.transform.SetLocalPositionXY(0, 0);
                // Scales with the spine, truncating the result: FontSize 20 at scale 1.5 gives 30.
                label.fontSize = (int) (subtitle.FontSize*Spine.scale);
                label.spacingX = subtitle.SpacingX;
                // JSON colours are 0 to 255 per channel and are divided into Unity's 0 to 1 range.
                // For example, (255, 51, 0, 255) becomes (1, 0.2, 0, 1).
                label.color = subtitle.FontColor/255;
                label.width = subtitle.Width;
                label.height = subtitle.Height;
                label.gradientTop = subtitle.GradientTop/255;
                label.gradientBottom = subtitle.GradientBottom/255;

                if (subtitle.Italic)
                {
                    label.fontStyle = FontStyle.Italic;
                }

                // The gradient is enabled only when the two ends differ. Otherwise the template's
                // setting stays.
                if (subtitle.GradientTop != subtitle.GradientBottom)
                {
                    label.applyGradient = true;
                }

                if (subtitle.Outline != null)
                {
                    label.effectStyle = UILabel.Effect.Outline8;
                    label.effectDistance = new Vector2(subtitle.Outline.Width, subtitle.Outline.Width);
                    label.effectColor = subtitle.Outline.Color/255;
                }

                obj.SetActive(true);

                _subtitleLabelMap.Add(subtitle.SlotName, label);
            }
        }
    }

    private void Update()
    {
        if (Spine == null || _subtitleLabelMap.Count == 0)
        {
            return;
        }

        // Goes through definitions, skipping those that never got a label.
        foreach (var pair in _subtitleTextMap)
        {
            var index = pair.Key;
            UILabel text;
            if (!_subtitleLabelMap.TryGetValue(index, out text))
            {
                continue;
            }

            var slot = Spine.skeleton.FindSlot(pair.Value.SlotName);

            // The slot's alpha fades the text. The outline colour's alpha is kept in step below.
            text.alpha = slot.A;

            if (text.effectStyle == UILabel.Effect.Outline8)
            {
                text.effectColor = new Color(text.effectColor.r, text.effectColor.g, text.effectColor.b, slot.A);
            }

            // Moves the holder, not the label, to the bone's world position, scaled like the
            // spine.
            text.gameObject.GetParent().transform.SetLocalPositionXY(slot.Bone.WorldX * Spine.scale, slot.Bone.WorldY*Spine.scale);
            text.transform.localRotation = Quaternion.Euler(0, 0, slot.Bone.Rotation);
            // The two-argument Vector3 leaves the z scale at 0.
            text.transform.localScale = new Vector3(slot.Bone.ScaleX, slot.Bone.ScaleY);
        }
    }
}
