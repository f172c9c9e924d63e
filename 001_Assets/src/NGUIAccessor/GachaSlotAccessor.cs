using UnityEngine;

/// <summary>
/// Builds a character slot from a prefab on first use, moves it onto the cut-scene UI layer and
/// caches it.
/// </summary>
public class GachaSlotAccessor : MonoBehaviour
{
	public UITexture NewIcon;

	public PrefabInstance CharacterSlotPrefab;

	private CharacterSlot _characterSlot;

	/// <summary>
	/// Reads as a property but builds the slot from the prefab the first time it is called.
	/// </summary>
	public CharacterSlot CharacterSlot
	{
		get
		{
			// Unity's overloaded null test also treats a destroyed slot as missing, so it would be
			// built again.
			if(_characterSlot != null)
				return this._characterSlot;
				
			this.CharacterSlotPrefab.BakeInstance();
			// Needs the baked prefab to have at least one child carrying a CharacterSlot
			// component.
			this._characterSlot = this.CharacterSlotPrefab.transform.GetChild(0).GetComponent<CharacterSlot>();
			var layer = LayerMask.NameToLayer("CutSceneUI");
			// Set on the root first because NGUITools.SetChildLayer only changes the child
			// transforms.
			this._characterSlot.gameObject.layer = layer;
			NGUITools.SetChildLayer(this._characterSlot.gameObject.transform, layer);
			return this._characterSlot;
		}
	}
}
