/*
 * Styles one friend reward button. Special picks an orange or a green tint, sets hover and pressed
 * to 90% of it and toggles the gift tag. Reward fills the product slot and names the goods type.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public class FriendRewardSlot : MonoBehaviour {
	public UIButton Button;
	public UILabel RewardLabel;
	public ProductSlot ProductSlot;

	public GameObject SpecialGiftTag;

	private bool _special;
	public bool Special {
		get { return _special; }
		set {
			_special = value;
			Color color = _special ? new Color32(255, 179, 43, 255) : new Color32(154, 255, 201, 255);
			Button.defaultColor = color;
			Button.hover = Button.pressed = color*0.9f;

			SpecialGiftTag.SetActive(_special);
		}
	}

	public Goods Reward {
		set {
			ProductSlot.Goods = value;
			ProductSlot.CountLabel.gameObject.SetActive(false);
			// Relief goods get an empty label; every other type shows its localized name.
			RewardLabel.text = value.Type == GoodsType.Relief ? string.Empty : value.Type.ToLocaleString();
		}
	}
}
