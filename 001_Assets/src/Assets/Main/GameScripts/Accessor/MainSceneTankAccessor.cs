/*
 * Tank tab references: the background texture, the tab button container, a
 * TankTabButtonTemplateAccessor template and the TankPage component itself.
 */
using UnityEngine;

/// <summary>
/// メインシーンの「タンク」タブ表示用アクセサ
/// </summary>
public class MainSceneTankAccessor : MonoBehaviour
{
	public UITexture Background;
	public GameObject TabButtons;
	public TankTabButtonTemplateAccessor TabButtonTemplate;
	public TankPage TankPage;
}
