/*
 * Holds Inspector-assigned references for a craft character info panel: class and leader effect
 * groups with title and description labels, a count label and a name label.
 */
using UnityEngine;

public class CraftCharacterInfoAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Class;
    public UILabel Class_Description;
    public UILabel Class_Title;
    public UILabel CountLabel;
    public UnityEngine.GameObject LeaderEffect;
    public UILabel LeaderEffect_Description;
    public UILabel LeaderEffect_Title;
    public UILabel Name;
}
