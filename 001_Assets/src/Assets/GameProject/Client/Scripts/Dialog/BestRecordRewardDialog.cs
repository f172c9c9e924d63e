/*
 * Displays a reward popup with a title, a centered row of reward slots, a description and an
 * optional record that zooms in and fades in. Equal Goods are grouped so that duplicates share one
 * slot with an "X{n}" count. The children of ProductRoot and RecordSlot are destroyed on each
 * show, so reopening the dialog does not stack old slots.
 */
using System.Linq;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class BestRecordRewardDialog : UiDialog
{
    public UILabel Title;

    public GameObject ProductRoot;

    public PrefabInstance ProductSlotPrefab;

    public UILabel Description;

    public GameObject RecordSlot;

    public UILabel RecordLabel;

    public UISprite RecordSprite;

    /// <summary>
    /// The prefab instance returned here is the template that NGUITools.AddChild clones for each
    /// slot.
    /// </summary>
    public GameObject Product
    {
        get { return this.ProductSlotPrefab.GetInstance(); }
    }

    public class Argument
    {
        public string Title;
        public Goods[] Rewards;
        public string Description;
        public string Record;
    }

    public override void OnShow(object param)
    {
        Argument arg = (Argument) param;

        this.Title.text = arg.Title;

        // Grouping uses Goods equality: for [A, A, B] it gives two groups, and A's slot shows
        // "X2".
        var goodsGroups = arg.Rewards.GroupBy(goods => goods).ToArray();

        float slotScale = 0.85f;
        // Both branches set 0.7, so more than two groups gives 0.7 and up to two gives 0.85.
        if (goodsGroups.Length > 3)
            slotScale = 0.7f;
        else if (goodsGroups.Length > 2)
            slotScale = 0.7f;
        float slotSize = 128 * slotScale;

        // Slots are centered on zero. For example, 3 groups at 0.7 scale give a slotSize of 89.6
        // and a totalWidth of 179.2, so the slots sit at -89.6, 0 and 89.6.
        float totalWidth = (goodsGroups.Length - 1) * slotSize;
        float localPositionX = -totalWidth / 2;

        this.ProductRoot.DestroyChildAll();
        for (int i = 0; i < goodsGroups.Length; ++i)
        {
            var obj = NGUITools.AddChild(this.ProductRoot, this.Product);
            obj.transform.SetLocalPositionX(localPositionX);
            obj.transform.localScale = Vector3.one * slotScale;
            var slot = obj.GetComponent<ProductSlot>();
            slot.IconFrame.gameObject.SetActive(true);
            slot.Goods = goodsGroups[i].Key;
            if (goodsGroups[i].Count() > 1)
            {
                slot.CountLabel.text = string.Format("X{0}", goodsGroups[i].Count());
                slot.CountLabel.gameObject.SetActive(true);
            }
            localPositionX += slotSize;
        }

        this.Description.text = arg.Description;

        this.RecordSlot.DestroyChildAll();
        if (!string.IsNullOrEmpty(arg.Record))
        {
            // The RecordSprite and RecordLabel fields serve as templates that are cloned into
            // RecordSlot, not shown directly.
            var recordSprite = NGUITools.AddChild(this.RecordSlot, this.RecordSprite.gameObject).GetComponent<UISprite>();
            var recordLabel = NGUITools.AddChild(this.RecordSlot, this.RecordLabel.gameObject).GetComponent<UILabel>();
            recordLabel.text = arg.Record;

            // Both clones start at five times their size and tween to normal scale over one second
            // with EaseInCubic, while their alpha tweens from 0 to 1 alongside.
            var scale3 = new Vector3(5.0f, 5.0f, 5.0f);
            recordSprite.transform.localScale = scale3;
            recordLabel.transform.localScale = scale3;

            TweenUtility.TweenTo(recordSprite.transform, "localScale", Vector3.one, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);
            TweenUtility.TweenTo(recordLabel.transform, "localScale", Vector3.one, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);

            recordLabel.alpha = 0;
            recordSprite.alpha = 0;

            TweenUtility.TweenTo(recordLabel, "alpha", 1f, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);
            TweenUtility.TweenTo(recordSprite, "alpha", 1f, 1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic, false, false, false, false, null, null);
        }
    }
}
