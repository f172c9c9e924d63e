/*
 * Collects every widget, sound object and panel the login scene touches. These cover title art,
 * intro logos, login and logout buttons, the start loading bar, touch prompts, a VersionIndicator,
 * and the dev, locale, login, server and skip-login panel widgets. Members are public fields that
 * Unity serializes into the scene, so renaming one loses its assigned reference.
 */
using UnityEngine;

/// <summary>
/// ログインシーンのアクセサ。
/// </summary>
public class LoginSceneAccessor : MonoBehaviour
{
	public UITexture Background;
	public GameObject GameTitle;
	public UITexture GameTitle_Background;
	public GameObject GameTitle_Global; // グローバル版ではココを表示する
	public UILabel GameTitle_Global_Label;
	public UISpine GameTitle_LogoSpine;
	public GameObject GameTitle_Others; // グローバル版以外ではココを表示する
	public UITexture GameTitle_CI_beldetix;
	public UITexture GameTitle_CI_Belvivia;
	public UILabel GameTitle_Copyright;
	public GameObject Intro;
	public GameObject Intro_Platform;
	public UITexture Intro_Platform_Texture;
	public GameObject Intro_Publisher;
	public UITexture Intro_Publisher_Texture1;
	public UITexture Intro_Publisher_Texture2;
	public GameObject LoginButton;
	/// <summary>
	/// The Facebook and GameCenter entries are UIButtons, but the GooglePlus entry is a UITexture
	/// and the guest entry a UISprite. The login entries therefore cannot all be handled through
	/// one button type.
	/// </summary>
	public UIButton LoginButton_Facebook;
	public UIButton LoginButton_GameCenter;
	public UITexture LoginButton_GooglePlus;
	public UISprite LoginButton_Guest;
	public UIButton LogoutButton;
	public GameObject Sound;
	public GameObject Sound_GameTitle;
	public GameObject Sound_Opening;
	public GameObject StartLoading;
	/// <summary>
	/// The loading bar is a UISlider. Its background, foreground and tank are separate textures,
	/// and the thumb is a plain GameObject.
	/// </summary>
	public UISlider StartLoading_LoadingBar;
	public UITexture StartLoading_LoadingBar_Background;
	public UITexture StartLoading_LoadingBar_Foreground;
	public GameObject StartLoading_LoadingBar_Thumb;
	public UITexture StartLoading_LoadingBar_Tank;
	public UILabel StartLoading_StatusLabel;
	public UITexture StartLoading_StatusLabel_Background;
	public GameObject StartLoading_TouchBlocker;
	/// <summary>
	/// This touch blocker is a separate reference from StartLoading_TouchBlocker.
	/// </summary>
	public GameObject TouchBlocker;
	public GameObject TouchHere;
	public GameObject TouchHere_Accessor;
	public UITexture TouchHere_Background;
	public UILabel TouchHere_Label;
	public VersionIndicator VersionIndicator;
	public GameObject Widgets;
	public UISprite DevPanelWidget;
	public UISprite LocalePanelWidget;
	public UISprite LoginPanelWidget;
	public UILabel ServerPanelLabel;
	public UISprite ServerPanelWidget;
	public GameObject SkipLoginWidget;
}
