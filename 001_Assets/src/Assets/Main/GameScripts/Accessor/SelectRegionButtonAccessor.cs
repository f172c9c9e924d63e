/*
 * Area button references: background and lock sprites plus name and time labels.
 */
using UnityEngine;

/// <summary>
/// 挑戦するエリア選択ＵＩで使われるボタンのアクセサ。
/// </summary>
public class SelectRegionButtonAccessor : MonoBehaviour
{
	public UISprite Background;
	public UISprite LockIcon;
	public UILabel NameLabel;
	public UILabel TimeLabel;
}
