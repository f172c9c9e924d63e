/*
 * Shows a message box with a caption, a message, an optional row of reward item slots, an optional
 * notice and one or two buttons. OnShow fills everything from an Argument, which it dereferences
 * without a null check. Each button stores its index, 1 or 2, as a click parameter that
 * OnButtonClick passes to Hide as the result.
 */
using System.Collections.Generic;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

public class ProductMessageBox : UiDialog
{
    #region Exposed attributes (Unity editor)
    public UILabel CaptionLabel;
    public GameObject Slots;
    public GameObject SlotTemplate;
    public UILabel MessageLabel;
    public GameObject Notice;
    public UILabel NoticeLabel;
    public UIButton[] Buttons;
    #endregion

    #region Show/hide
    public class Argument {
        public List<Goods> Items;
        public string Caption;
        public string Message;
        public string Notice;
        public string Button1;
        public string Button2;
    }

    public override void OnShow(object param) {
        var arg = (Argument)param;

        // Message
        MessageLabel.text = arg.Message;

        // Caption
        CaptionLabel.text = arg.Caption;

        // Items
        if (arg.Items != null) {
            // Old slots are cleared only when new items are given, so a null Items list keeps
            // whatever slots were there before.
            Utility.DestroyChildAll(Slots);
            // Centres the row. Slots sit 128 apart and the container shifts left by half the row's
            // span; for example, 3 items put slots at 0, 128 and 256 with the container at -128,
            // so the middle slot lands at 0.
            Utility.SetLocalPositionX(Slots.transform, -64 * (arg.Items.Count - 1));
            for (int i = 0; i < arg.Items.Count; ++i) {
                GameObject productSlot = NGUITools.AddChild(Slots, SlotTemplate);
                productSlot.SetActive(true);
                Utility.SetLocalPositionX(productSlot.transform, 128 * i);
                var prefabInstance = Utility.FindChildComponent<PrefabInstance>(productSlot, "ProductSlotPrefab");
                var productSlotInstance = prefabInstance.GetInstance().GetComponent<ProductSlot>();
                productSlotInstance.Goods = arg.Items[i];
            }
        }

        // Notice
        if (string.IsNullOrEmpty(arg.Notice)) {
            Notice.SetActive(false);
        } else {
            NoticeLabel.text = arg.Notice;
            Notice.SetActive(true);
        }

        // Buttons
        if (string.IsNullOrEmpty(arg.Button1)) {
            // An empty first label falls back to a localized default string; this also writes the
            // default into the caller's Argument.
            arg.Button1 = Core.Utility.Nls.Str("확인");
        }

        // With one button it is centred at x 0 and the second is hidden; with two, the first moves
        // to x 120 and the second is shown.
        if (string.IsNullOrEmpty(arg.Button2)) {
            Buttons[0].GetComponentInChildren<UILabel>().text = arg.Button1;
            Utility.SetLocalPositionX(Buttons[0].transform, 0f);
            UIEventListener.Get(Buttons[0].gameObject).parameter = 1;
            Buttons[1].gameObject.SetActive(false);
        } else {
            Buttons[0].GetComponentInChildren<UILabel>().text = arg.Button1;
            Utility.SetLocalPositionX(Buttons[0].transform, 120f);
            UIEventListener.Get(Buttons[0].gameObject).parameter = 1;
            Buttons[1].gameObject.SetActive(true);
            Buttons[1].GetComponentInChildren<UILabel>().text = arg.Button2;
            UIEventListener.Get(Buttons[1].gameObject).parameter = 2;
        }
    }
    #endregion

    #region Button handler
    public void OnButtonClick(GameObject sender) {
        // Hide receives 1 or 2, depending on which button was clicked.
        Hide(sender.GetBoundParameter<int>());
    }
    #endregion
}
