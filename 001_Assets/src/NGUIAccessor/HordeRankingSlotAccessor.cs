using UnityEngine;

/// <summary>
/// Holds one ranking row; VisitButton is a UIButton here, where the endless ranking slot uses a
/// UISprite.
/// </summary>
public class HordeRankingSlotAccessor : MonoBehaviour
{
	public UISprite Cover;
	public UISprite Line;
	public UILabel NameLabel;
	public UISprite Profile;
	public UILabel RankLabel;
	public UILabel ScoreLabel;
	public UIButton VisitButton;
}
