/*
 * Holds serialized references to a tank entry's icon and labels.
 */
using UnityEngine;

public class AdventureTeamTankTemplateAccessor : MonoBehaviour
{
    public UILabel Description;
    public UITexture Icon;
    public UILabel Name;
}
