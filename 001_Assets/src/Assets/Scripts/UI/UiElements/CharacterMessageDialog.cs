/*
 * Shows a modal confirmation that can list item or character icons, gold and medal costs and
 * several messages, then reports which button closed it. Show opens the dialog through the UI
 * manager with an Argument. OnShow lays out the labels, cost blocks, slot icons, background height
 * and buttons from that Argument. The Ok and Cancel handlers hide the dialog with a
 * QuestionResult, and the Hidden handler set up in Show passes it on to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Model;
using TemplateTable;
using UnityEngine;

#region Template Classes
public class CharacterMessageDialog : UiDialog
{
    public UILabel CaptionLabel;
    public UILabel WarningMessageLabel;
    public UILabel MessageLabel;
    public GameObject ItemSlots;
    public GameObject ItemSlotTemplate;
    public GameObject GoldCost;
    public UILabel GoldCostNameLabel;
    public UILabel GoldCostLabel;
    public GameObject MedalCost;
    public UILabel MedalCostNameLabel;
    public UILabel MedalCostLabel;
    public GameObject OkButton;
    public GameObject CancelButton;
    public UIWidget Background;
    public UIWidget Contents;
    public GameObject Top;
    public GameObject Bottom;
    
    /// <summary>
    /// Input for OnShow. ItemIds wins over CharacterIds when both are set. ItemMessages, when
    /// non-null, is read with the same index as the chosen id list, so it needs at least as many
    /// entries. A cost of zero or less hides that cost block.
    /// </summary>
    public class Argument
    {
        public string WarningMessage;
        public string Message;
        public string Caption;
        public List<int> ItemIds;
        public List<int> CharacterIds;
        public List<string> ItemMessages;

        public string GoldCostName;
        public int GoldCost;

        public string MedalCostName;
        public int MedalCost;

        public bool IsOkOnly;
    }
    
    /// <summary>
    /// Returns null when the manager gives no handle, and the callback is then never called.
    /// Otherwise the callback runs on hide, even when it is null-checked away.
    /// </summary>
    public static UiDialogHandle Show(Argument param, Action<UiMessageBox.QuestionResult> callback = null)
    {
        UiDialogHandle handle = G.UiManager.ShowModalRoot<CharacterMessageDialog>(param, UiManager.ShowModalOption.BlackCurtain);
        if (ReferenceEquals(handle, null))
            return null;
        handle.Hidden += (sender, returnValue) =>
            {
                if (ReferenceEquals(callback, null))
                    return;
                
                // The boxed return value is unboxed as an int before casting to QuestionResult. A
                // null return value is reported as Cancel.
                if (!ReferenceEquals(returnValue, null))
                    callback((UiMessageBox.QuestionResult)(int)returnValue);
                else
                    callback(UiMessageBox.QuestionResult.Cancel);
            };
        return handle;
    }

    #region Overrides of UiDialog

    public override void OnShow(object param)
    {
        var argument = (Argument) param;
        var showGoldCost = (argument.GoldCost > 0);
        var showMedalCost = (argument.MedalCost > 0);
        var useItemMessage = (!ReferenceEquals(argument.ItemMessages, null));

        GoldCost.gameObject.SetActive(showGoldCost);
        MedalCost.gameObject.SetActive(showMedalCost);

        // A single shown cost is centred at x 0.
        if (showGoldCost)
        {
            Utility.SetLocalPositionX(GoldCost.transform, 0f);
            GoldCostLabel.text = string.Format("{0}", argument.GoldCost);
            GoldCostNameLabel.text = argument.GoldCostName;
        }

        if (showMedalCost)
        {
            Utility.SetLocalPositionX(MedalCost.transform, 0f);
            MedalCostLabel.text = string.Format("{0}", argument.MedalCost);
            MedalCostNameLabel.text = argument.MedalCostName;
        }

        // When both costs show, they are moved apart to -160 and +160 so they sit side by side.
        if (showGoldCost && showMedalCost)
        {
            Utility.SetLocalPositionX(GoldCost.transform, -160f);
            Utility.SetLocalPositionX(MedalCost.transform, 160f);
        }

        CaptionLabel.text = argument.Caption;
        MessageLabel.text = argument.Message;
        WarningMessageLabel.text = argument.WarningMessage;

        // fix anchor when there's no message
        if (!string.IsNullOrEmpty(WarningMessageLabel.text) && string.IsNullOrEmpty(MessageLabel.text))
        {
            WarningMessageLabel.bottomAnchor.absolute = -200;
            WarningMessageLabel.pivot = UIWidget.Pivot.Center;
        }
        else
        {
            // With a main message present, or with no warning, the warning keeps a top pivot and
            // the -142 bottom offset.
            WarningMessageLabel.bottomAnchor.absolute = -142;
            WarningMessageLabel.pivot = UIWidget.Pivot.Top;
        }

        // destroy old items
        Utility.DestroyChildAll(ItemSlots);

        // confirm only items
        if (!ReferenceEquals(argument.ItemIds, null) || !ReferenceEquals(argument.CharacterIds, null))
        {
            // useItem is true whenever ItemIds is set, even if CharacterIds is also set.
            var useItem = !ReferenceEquals(argument.ItemIds, null);
            var itemCount = useItem ? argument.ItemIds.Count : argument.CharacterIds.Count;

            // update ui size
            Background.height = (itemCount > 5 ? 700 : 570);

            // With no cost row the background shrinks. Five items with no costs and no item
            // messages give 570 - 65 = 505. Seven items with item messages give 700 - 30 = 670.
            if(!showGoldCost && !showMedalCost)
            {
                if (useItemMessage)
                {
                    Background.height -= 30;
                }
                else
                {
                    Background.height -= 65;
                }
            }

            // update item icons
            float startX = -128 * (Math.Min(itemCount, 5) - 1) * 0.5f;
            // Icons sit 128 apart in a row of up to five, centred on x 0. For three items startX =
            // -128 * 2 * 0.5 = -128, giving -128, 0 and 128. Every item from index 5 onward goes
            // on a second row at y -128, counted from the same startX.
            for (int i = 0; i < itemCount; ++i)
            {
                var newItem = NGUITools.AddChild(ItemSlots, ItemSlotTemplate);
                newItem.SetActive(true);
                if (i < 5)
                    Utility.SetLocalPositionXY(newItem.transform, startX + 128 * i, 0f);
                else
                    Utility.SetLocalPositionXY(newItem.transform, startX + 128 * (i-5), -128f);

                var accessor = newItem.GetComponent<CharacterMessageDialogSlotAccessor>();
                // The slot template carries a PrefabInstance whose instance holds the
                // CharacterSlot that gets filled.
                var treasureIcon = accessor.CharacterSlotPrefab.GetComponent<PrefabInstance>().GetInstance();
                var characerSlot = treasureIcon.GetComponent<CharacterSlot>();
                
                // 아이템인지 캐릭터인지 분별하여 배치 
                if (useItem)
                    characerSlot.Set(G.Uc.GetItem(argument.ItemIds[i]), argument.ItemIds[i]);
                else
                    characerSlot.CharacterId = argument.CharacterIds[i];

                // setting element message
                accessor.SlotMessage.gameObject.SetActive(useItemMessage);
                // Each index needs a matching ItemMessages entry when messages are in use.
                if(useItemMessage)
                    accessor.SlotMessage.text = argument.ItemMessages[i];
            }
        }
        else  // 물어보기만 하는 창인 경우
        {
            Background.height = 436;
        }

        // OK-only mode centres OK and hides Cancel. Otherwise OK sits at +150 and Cancel at -150.
        if (argument.IsOkOnly)
        {
            Utility.SetLocalPositionX(OkButton.transform, 0f);
            CancelButton.SetActive(false);
        }
        else
        {
            Utility.SetLocalPositionX(OkButton.transform, 150f);
            Utility.SetLocalPositionX(CancelButton.transform, -150f);
            CancelButton.SetActive(true);
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// The result reaches the caller through the Hidden handler attached in Show.
    /// </summary>
    public void OnButtonOkClick()
    {
        Hide(UiMessageBox.QuestionResult.Ok);
    }

    public void OnButtonCancelClick()
    {
        Hide(UiMessageBox.QuestionResult.Cancel);
    }
    #endregion
}
#endregion
