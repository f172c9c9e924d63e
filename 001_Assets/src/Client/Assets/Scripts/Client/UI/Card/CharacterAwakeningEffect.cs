/*
 * Spawns a back and a front particle effect for awakening levels of 3 and above, each with a
 * RenderQueueModifier aimed at the given widget. ShowEffect first clears any earlier pair through
 * DestroyEffect, so at most one pair exists at a time.
 */
using UnityEngine;

public class CharacterAwakeningEffect : MonoBehaviour
{
    public ParticleSystem BackStepEffect;
    public ParticleSystem FrontStepEffect;
    public float Scale;
    
    private GameObject _effectMaterialBack;
    private GameObject _effectMaterialFront;

    public void ShowEffect(int level, UIWidget targetWidget)
    {
        DestroyEffect();

        // Levels below 3 show nothing, but the DestroyEffect call above has already removed any
        // earlier pair.
        if(level < 3)
            return;
        
        var backObject = NGUITools.AddChild(gameObject, BackStepEffect.gameObject);
        var backRenderQueueModifier = backObject.AddComponent<RenderQueueModifier>();
        backRenderQueueModifier.Target = targetWidget;
        // Only the back copy sets Type to BACK; the front copy leaves Type at its default.
        backRenderQueueModifier.Type = RenderQueueModifier.RenderType.BACK;
        foreach (var particleSystem in backObject.GetComponentsInChildren<ParticleSystem>())
        {
            // Size and speed are scaled together, so with Scale 0.5 both are halved.
            particleSystem.startSize *= Scale;
            particleSystem.startSpeed *= Scale;
        }
        _effectMaterialBack = backObject;

        var frontObject = NGUITools.AddChild(gameObject, FrontStepEffect.gameObject);
        var frontRenderQueueModifier = frontObject.AddComponent<RenderQueueModifier>();
        frontRenderQueueModifier.Target = targetWidget;
        foreach (var particleSystem in frontObject.GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.startSize *= Scale;
            particleSystem.startSpeed *= Scale;
        }
        _effectMaterialFront = frontObject;
    }

    private void DestroyEffect()
    {
        if (_effectMaterialBack != null)
        {
            Destroy(_effectMaterialBack.gameObject);
            _effectMaterialBack = null;
        }

        if (_effectMaterialFront != null)
        {
            Destroy(_effectMaterialFront.gameObject);
            _effectMaterialFront = null;
        }
    }
}
