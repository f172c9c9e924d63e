/*
 * Keeps three on/off settings as 0/1 ints in PlayerPrefs under "Config_"-prefixed keys. The
 * constructor loads them, Save writes them back, and Apply sets screen sleep and the music and
 * sound volumes from them.
 */
using UnityEngine;

/// <summary>
/// 앱 설정.
/// </summary>
public class ApplicationConfig
{
	public static readonly string Prefix = "Config_";

	// 로컬 설정.
	public bool Music;
	public bool Sound;
	public bool ScreenAlways;

	public ApplicationConfig()
	{
		Load();
	}

	public void Load()
	{
		// A missing key reads as 1, so all three settings start on.
		Music = PlayerPrefs.GetInt(Prefix + "Music", 1) != 0;
		Sound = PlayerPrefs.GetInt(Prefix + "Sound", 1) != 0;
		ScreenAlways = PlayerPrefs.GetInt(Prefix + "ScreenAlways", 1) != 0;
	}

	public void Save()
	{
		PlayerPrefs.SetInt(Prefix + "Music", Music ? 1 : 0);
		PlayerPrefs.SetInt(Prefix + "Sound", Sound ? 1 : 0);
		PlayerPrefs.SetInt(Prefix + "ScreenAlways", ScreenAlways ? 1 : 0);
	}

	public void Apply()
	{
		// Muted categories get volume 0 rather than being stopped.
		Screen.sleepTimeout = ScreenAlways ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

		// 볼륨 재계산 효과.
		AudioController.SetCategoryVolume("Music", Music ? 1 : 0);
		AudioController.SetCategoryVolume("Sound", Sound ? 1 : 0);
	}
}
