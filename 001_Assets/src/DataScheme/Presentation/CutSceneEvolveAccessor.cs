/*
 * Holds Inspector-assigned references for an evolve cut scene. These include content and UI roots,
 * picked and evolved character objects, an evolve done object, and three material objects each
 * with a smile object. It also holds sound objects, a CutSceneCharacterInfoAccessor, a message
 * label and a new mark. The three materials are separate fields rather than an array, so code
 * handling them must name First, Second and Third one by one.
 */
using UnityEngine;

public class CutSceneEvolveAccessor : MonoBehaviour
{
    public UnityEngine.GameObject CutScene_Contents;
    public UnityEngine.GameObject Character;
    public UnityEngine.GameObject Character_Evolved;
    public UnityEngine.GameObject Character_Picked;
    public UnityEngine.GameObject EvolveDone;
    public UnityEngine.GameObject Material;
    public UnityEngine.GameObject Material_First;
    public UnityEngine.GameObject Material_First_Smile;
    public UnityEngine.GameObject Material_Second;
    public UnityEngine.GameObject Material_Second_Smile;
    public UnityEngine.GameObject Material_Third;
    public UnityEngine.GameObject Material_Third_Smile;
    public UnityEngine.GameObject PlaySound;
    public UnityEngine.GameObject PlaySound_CharacterAcquired;
    /// <summary>
    /// Adds PlaySound_EvolveStart next to the two sound objects this class shares in name with
    /// CutSceneCharacterAcquiredAccessor.
    /// </summary>
    public UnityEngine.GameObject PlaySound_EvolveStart;
    public UnityEngine.GameObject PlaySound_NewCharacterAcquired;
    public UnityEngine.GameObject CutScene_UI_Root;
    public UnityEngine.GameObject CutScene_Content_Root;
    public CutSceneCharacterInfoAccessor CharacterInfo;
    public UnityEngine.GameObject Message;
    public UILabel Message_Label;
    public UnityEngine.GameObject NewMark;
    public UITexture NewMark_Texture;
}
