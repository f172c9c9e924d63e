/*
 * Result screen references: a UISpine box component, two box objects, firework effects and depth
 * texture, a final panel and a slot template. LastUI_TargetSlot and SlotTemplate share the
 * JackpotResultDialogSlotTemplateAccessor type, so both expose the same frame and ProductSlot
 * fields.
 */
using UnityEngine;

/// <summary>
/// ダイヤのドリームバトンのリザルトUI
/// </summary>
public class JackpotResultDialogAccessor : MonoBehaviour
{
	public GameObject Content;
	public UITexture BackgroundEffectDepth;
	public UISpine BoxSpine;
	public GameObject DaeParkBox_take01;
	public GameObject DaeParkBox_take02;
	public GameObject Firework;
	public GameObject Firework_Effects;
	public UITexture Firework_FrontDepth;
	public GameObject LastUI;
	public UILabel LastUI_Description;
	public UILabel LastUI_Label;
	public JackpotResultDialogSlotTemplateAccessor LastUI_TargetSlot;
	public GameObject Slots;
	public JackpotResultDialogSlotTemplateAccessor SlotTemplate;
}
