/*
 * Serialized widget references for the confirmation dialog: frame, item list, box area, key info,
 * subtitle and title. JackpotBox_BoxTemplate is a single GameObject reference, stored beside the
 * JackpotBox_Boxes object.
 */
using UnityEngine;

/// <summary>
/// ダイヤのドリームバトンの確認ダイアログ
/// </summary>
public class JackpotBoxDialogAccessor : MonoBehaviour
{
	public GameObject Frame;
	public GameObject ItemList;
	public UISprite ItemList_Frame;
	public UILabel ItemList_Label;
	public GameObject ItemList_Labels;
	public GameObject JackpotBox;
	public GameObject JackpotBox_Boxes;
	public GameObject JackpotBox_BoxTemplate;
	public UISprite JackpotBox_Frame;
	public UILabel JackpotKeyDescLabel;
	public GameObject JackpotKeyInfo;
	public UILabel JackpotKeyInfo_Label;
	public UILabel SubTitleLabel;
	public GameObject Title;
	public UILabel Title_Label;
	public UILabel Title_LabelFront;
}
