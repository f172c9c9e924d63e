/*
 * Slot references for multiple authentication: a UIButton with its image sprite and label, a
 * description label and a ProductSlot.
 */
using UnityEngine;

/// <summary>
/// 複数認証時のスロットのアクセサ。
/// </summary>
public class MultiAuthSlotAccessor : MonoBehaviour
{
	public UIButton Button;
	public UISprite Button_Image;
	public UILabel Button_Label;
	public UILabel Description;
	public ProductSlot ProductSlot;
}
