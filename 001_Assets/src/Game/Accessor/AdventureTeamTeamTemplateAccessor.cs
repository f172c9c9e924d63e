/*
 * Holds serialized references to two effect description labels of a team.
 */
using UnityEngine;

public class AdventureTeamTeamTemplateAccessor : MonoBehaviour
{
    public UILabel FriendEffect_Description;
    public UILabel LeaderEffect_Description;
}
