/*
 * Holds Inspector-assigned references for a character acquired cut scene. These include content
 * and UI roots, the character model and white mask objects, sound objects for acquired and new
 * characters, a CutSceneCharacterInfoAccessor, favorite and new marks, and a message label.
 */
using UnityEngine;

public class CutSceneCharacterAcquiredAccessor : MonoBehaviour
{
    public UnityEngine.GameObject CutScene_Contents;
    public UnityEngine.GameObject Character;
    public UnityEngine.GameObject Character_Model;
    public UnityEngine.GameObject Character_WhiteMaskOn;
    public UnityEngine.GameObject PlaySound;
    public UnityEngine.GameObject PlaySound_CharacterAcquired;
    public UnityEngine.GameObject PlaySound_NewCharacterAcquired;
    public UnityEngine.GameObject CutScene_UI_Root;
    public UnityEngine.GameObject CutScene_Content_Root;
    /// <summary>
    /// Typed as the CutSceneCharacterInfoAccessor defined below, so the info panel's widgets are
    /// reached through this one reference.
    /// </summary>
    public CutSceneCharacterInfoAccessor CharacterInfo;
    public UnityEngine.GameObject Mark;
    public UnityEngine.GameObject Mark_FavoriteMark;
    public UILabel Mark_FavoriteMark_Label;
    public UITexture Mark_NewMark;
    public UnityEngine.GameObject Message;
    public UILabel Message_Label;
}
