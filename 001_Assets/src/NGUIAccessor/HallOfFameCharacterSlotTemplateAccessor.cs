using UnityEngine;

/// <summary>
/// Holds the character slot, friend and leader background sprites and tag object of one
/// hall-of-fame character slot.
/// </summary>
public class HallOfFameCharacterSlotTemplateAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UISprite FriendBack;
	public UISprite LeaderBack;
	public GameObject Tag;
}
