using UnityEngine;

/// <summary>
/// Holds a single CharacterSlot reference.
/// </summary>
public class GachaPromotionSlotAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
}
