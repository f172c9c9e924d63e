/*
 * Present box slot references: background and GMIcon sprites, message, product, time caption and
 * time labels, a ProductSlot and a take UIButton.
 */
using UnityEngine;

/// <summary>
/// プレゼントボックスのスロット用アクセサ。
/// </summary>
public class PostSlotAccessor : MonoBehaviour
{
	public UISprite Background;
	public UISprite GMIcon;
	public UILabel MessageLabel;
	public UILabel ProductLabel;
	public ProductSlot ProductSlot;
	public UIButton TakeButton;
	public UILabel TimeCaptionLabel;
	public UILabel TimeLabel;
}
