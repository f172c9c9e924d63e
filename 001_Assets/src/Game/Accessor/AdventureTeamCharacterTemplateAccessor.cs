/*
 * Holds serialized references to a team character slot and its leader and friend sprites.
 */
using UnityEngine;

public class AdventureTeamCharacterTemplateAccessor : MonoBehaviour
{
    public CharacterSlot CharacterSlot;
    public UISprite FriendEffect;
    public UISprite FriendFrame;
    public UISprite LeaderEffect;
    public UISprite LeaderFrame;
}
