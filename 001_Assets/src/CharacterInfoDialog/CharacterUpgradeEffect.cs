/*
 * Plays a timed upgrade animation on a character icon. The parts are optional fading particles on
 * the middle material, star particles that fly from each material to the target, and two shining
 * particles on the target. ProcessShowEffects starts three delayed coroutines, which store what
 * they spawn in the private fields. It then polls until the after-upgrade effect exists and has
 * stopped, and DestroyEffects removes everything. The onUpgraded callback fires partway through,
 * from the before-upgrade coroutine.
 */
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterUpgradeEffect : MonoBehaviour
{
    public ParticleSystem EffectFadingMaterials;
    public ParticleSystem EffectMovingStars;
    public ParticleSystem EffectShiningIconBeforeUpgraded;
    public ParticleSystem EffectShiningIconAfterUpgraded;
    public float FadingMaterialsDuration;
    public float MovingStarsStartDelay;
    public float MovingStarsDuration;
    public float ShiningIconBeforeUpgradedStartDelay;
    public float ShiningIconAfterUpgradedStartDelay;
    public float ShiningIconAfterUpgradedDuration;
    /// <summary>
    /// Spawned instances, filled by the coroutines and cleared by DestroyEffects; each stays null
    /// (or the list empty) until its effect is created.
    /// </summary>
    ParticleSystem _effectFadingMaterials;
    readonly List<ParticleSystem> _effectMovingStars = new List<ParticleSystem>();
    ParticleSystem _effectShiningIconAfterUpgraded;
    ParticleSystem _effectShiningIconBeforeUpgraded;

    /// <summary>
    /// Must run as a coroutine on an active object, because the child coroutines are started on
    /// this component; without targetWidget the first UIWidget among the children is used.
    /// </summary>
    public IEnumerator ProcessShowEffects(GameObject target, GameObject[] materials, Action onUpgraded, UIWidget targetWidget = null, bool showFadingMaterials = false)
    {
        targetWidget = targetWidget ?? GetComponentInChildren<UIWidget>();

        if (showFadingMaterials)
        {
            // Integer division picks the middle element: 5 materials give index 2, and 4 materials
            // also give index 2.
            ShowFadingMaterials(materials[materials.Count()/2], targetWidget);
        }

        StartCoroutine(ProcessShowMovingStars(target, targetWidget, materials));
        StartCoroutine(ProcessShowShiningIconBeforeUpgraded(target, targetWidget, onUpgraded));
        StartCoroutine(ProcessShowShiningIconAfterUpgraded(target, targetWidget));

        // The null test keeps the loop waiting until the after-upgrade effect has been spawned;
        // without it the loop would end at once and destroy effects before they appear.
        while (_effectShiningIconAfterUpgraded == null || _effectShiningIconAfterUpgraded.IsAlive())
        {
            yield return null;
        }

        DestroyEffects();
    }

    /// <summary>
    /// Destroys each spawned GameObject and resets the fields, so a second call does nothing.
    /// </summary>
    public void DestroyEffects()
    {
        if (_effectFadingMaterials != null)
        {
            Destroy(_effectFadingMaterials.gameObject);
            _effectFadingMaterials = null;
        }

        foreach (var effectMovingStar in _effectMovingStars)
        {
            if (effectMovingStar != null)
            {
                Destroy(effectMovingStar.gameObject);
            }
        }

        _effectMovingStars.Clear();

        if (_effectShiningIconBeforeUpgraded != null)
        {
            Destroy(_effectShiningIconBeforeUpgraded.gameObject);
            _effectShiningIconBeforeUpgraded = null;
        }

        if (_effectShiningIconAfterUpgraded != null)
        {
            Destroy(_effectShiningIconAfterUpgraded.gameObject);
            _effectShiningIconAfterUpgraded = null;
        }
    }

    void ShowFadingMaterials(GameObject target, UIWidget targetWidget)
    {
        var fadingMaterials = NGUITools.AddChild(target, EffectFadingMaterials.gameObject);
        fadingMaterials.GetComponent<RenderQueueModifier>().Target = targetWidget;
        _effectFadingMaterials = fadingMaterials.GetComponent<ParticleSystem>();
    }

    IEnumerator ProcessShowMovingStars(GameObject target, UIWidget targetWidget, GameObject[] materials)
    {
        yield return new WaitForSeconds(MovingStarsStartDelay);

        if (materials == null)
        {
            yield break;
        }

        for (var i = 0; i < materials.Count(); ++i)
        {
            // One star per material, tweened in world space to the target's position as read when
            // the tween starts.
            var movingStar = NGUITools.AddChild(materials[i], EffectMovingStars.gameObject);
            movingStar.GetComponent<RenderQueueModifier>().Target = targetWidget;
            TweenUtility.TweenTo(movingStar.transform, "position", target.transform.position, MovingStarsDuration);
            _effectMovingStars.Add(movingStar.GetComponent<ParticleSystem>());
        }
    }

    IEnumerator ProcessShowShiningIconBeforeUpgraded(GameObject target, UIWidget targetWidget, Action onUpgraded)
    {
        yield return new WaitForSeconds(ShiningIconBeforeUpgradedStartDelay);

        var effect = NGUITools.AddChild(target, EffectShiningIconBeforeUpgraded.gameObject);
        effect.GetComponent<RenderQueueModifier>().Target = targetWidget;
        _effectShiningIconBeforeUpgraded = effect.GetComponent<ParticleSystem>();
        // onUpgraded fires 0.2 s before this effect's duration ends; with a duration of 1.5 s it
        // is called 1.3 s after the effect appears.
        yield return new WaitForSeconds(_effectShiningIconBeforeUpgraded.duration - 0.2f);

        if (onUpgraded != null)
        {
            onUpgraded();
        }
    }

    IEnumerator ProcessShowShiningIconAfterUpgraded(GameObject target, UIWidget targetWidget)
    {
        yield return new WaitForSeconds(ShiningIconAfterUpgradedStartDelay);

        var effect = NGUITools.AddChild(target, EffectShiningIconAfterUpgraded.gameObject);
        effect.GetComponent<RenderQueueModifier>().Target = targetWidget;
        _effectShiningIconAfterUpgraded = effect.GetComponent<ParticleSystem>();
        // Only this coroutine ends here; ProcessShowEffects judges the effect's end by IsAlive,
        // not by this wait.
        yield return new WaitForSeconds(ShiningIconAfterUpgradedDuration);
    }
}
