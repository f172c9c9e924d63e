/*
 * Creates the component that runs a shooting form. Create picks the behaviour type named after the
 * form data type plus "Behaviour" and adds it to a new inactive child of the character. It calls
 * Load before returning, so subclasses receive their data before activation.
 */
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;

public abstract class ShootingFormBase : MonoBehaviour
{
    protected abstract void Load(IClassShootingForm desc, GameCharacter character);
    public abstract IEnumerable<GameResourceEntry> GetPreloadEntries();
    public abstract float GetAttackRange();

    public static ShootingFormBase Create(IClassShootingForm shootingForm, string name, GameCharacter character)
    {
        if (shootingForm == null) return null;

        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.parent = character.transform;
        var behaviourTypeName = shootingForm.GetType().Name + "Behaviour";
        var behaviourType = System.Type.GetType(behaviourTypeName);
        var shootingFormBehaviour = (ShootingFormBase)go.AddComponent(behaviourType);
        shootingFormBehaviour.Load(shootingForm, character);
        return shootingFormBehaviour;
    }
}
