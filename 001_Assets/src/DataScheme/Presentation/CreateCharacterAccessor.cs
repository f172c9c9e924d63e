/*
 * Holds Inspector-assigned references to an icon sprite, a name label and a Select object.
 */
using UnityEngine;

public class CreateCharacterAccessor : MonoBehaviour
{
    public UISprite Icon;
    public UILabel Name;
    public UnityEngine.GameObject Select;
}
