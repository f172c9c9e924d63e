/*
 * Holds the description label, the item container object and an entry template typed as
 * LeaderSkillInfoTemplateAccessor.
 */
using UnityEngine;

/// <summary>
/// リーダースキル情報のアクセサ
/// </summary>
public class LeaderSkillInfoAccessor : MonoBehaviour
{
	public UILabel DescLabel;
	public GameObject Items;
	public LeaderSkillInfoTemplateAccessor LeaderSkillInfoTemplate;
}
