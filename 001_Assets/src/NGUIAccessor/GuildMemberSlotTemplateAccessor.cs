using UnityEngine;

/// <summary>
/// Holds references for one member row: info panel, kick and leader-change buttons, name, photo
/// texture, leader, ranker and contribution tags, and visit button.
/// </summary>
public class GuildMemberSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UILabel InfoLabel;
	public GameObject InfoPanel;
	public UILabel InfoPanel_Comment;
	public UIButton KickButton;
	public UIButton LeaderChangeButton;
	public UILabel Name;
	public GameObject Photo;
	public UITexture Photo_Texture;
	/// <summary>
	/// Each tag group except TagGuildLeader has its own label and sprite fields.
	/// </summary>
	public GameObject TagContributionKing;
	public UILabel TagContributionKing_Label;
	public UISprite TagContributionKing_Sprite;
	public GameObject TagGuildLeader;
	public GameObject TagGuildRanker;
	public UILabel TagGuildRanker_Label;
	public UISprite TagGuildRanker_Sprite;
	public UIButton VisitButton;
}
