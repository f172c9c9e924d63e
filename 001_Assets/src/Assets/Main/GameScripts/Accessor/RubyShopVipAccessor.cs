/*
 * Sale entry references: a CharacterPortrait, a description object, and a title object with its
 * frame sprite and label.
 */
using UnityEngine;

/// <summary>
/// キャラクター販売。
/// </summary>
public class RubyShopVipAccessor : MonoBehaviour
{
	public CharacterPortrait CharacterPortrait;
	public GameObject Description;
	public GameObject Title;
	public UISprite Title_Frame;
	public UILabel Title_Label;
}
