/*
 * Exposes a category slot's offset object and title label as serialized fields, so whichever code
 * fills the list writes into them directly.
 */
using UnityEngine;

/// <summary>
/// 週刊ランキング画面リストのカテゴリスロットのアクセサ
/// </summary>
public class HordeWeeklyCategoryTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UILabel Title;
}
