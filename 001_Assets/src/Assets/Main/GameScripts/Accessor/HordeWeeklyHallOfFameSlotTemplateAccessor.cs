/*
 * Holds every widget reference one ranking slot needs: offset and character place objects, tank
 * texture and back sprite, name, ranking, score and team attack labels, and the profile image.
 * There is no behavior here, so code that fills a slot reads these fields directly.
 */
using UnityEngine;

/// <summary>
/// 週刊ランキング画面リストのランキングスロットのアクセサ
/// </summary>
public class HordeWeeklyHallOfFameSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public GameObject CharacterPlace;
	public UITexture Tank;
	public UISprite TankBack;
	public UILabel Name;
	/// <summary>
	/// The profile image has two fields: Profile is a UISprite and Profile_Texture is a UITexture.
	/// </summary>
	public UISprite Profile;
	public UITexture Profile_Texture;
	public UILabel Ranking;
	public UILabel Score;
	public UILabel TeamATK;
}
