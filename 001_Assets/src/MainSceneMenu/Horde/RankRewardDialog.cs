/*
 * Shows a rank reward popup. OnShow casts its parameter to Argument, clears the slot container and
 * lays out one product slot per reward, centred on zero. It then fills the title and two
 * description lines; the second line is worded from the first reward only.
 */
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

public class MainScene_Adventure_Horde_RankRewardDialog : UiDialog
{
    public class Argument
    {
        public Goods[] Rewards;
        public string Title;
        public string Description;
    }

    public GameObject ProductSlotTemplate;
    public UILabel Title;
    public UILabel Description1;
    public UILabel Description2;
    public GameObject Slots;

    public override void OnShow(object param)
    {
        Slots.DestroyChildAll();

        var arg = (Argument) param;

        // Four or more rewards are packed 55 apart instead of 130 so they still fit.
        var gap = arg.Rewards.Length > 3 ? 55f : 130f;
        for(int i = 0; i < arg.Rewards.Length; ++i)
        {
            var slot = NGUITools.AddChild(Slots, ProductSlotTemplate);
            // Centres the row. For 3 rewards at gap 130 this gives -130, 0 and 130; for 4 at gap
            // 55 it gives -82.5, -27.5, 27.5 and 82.5.
            var posX = (arg.Rewards.Length - 1) * -gap * 0.5f + i * gap;
            slot.transform.SetLocalPositionX(posX);

            var accr = slot.GetComponent<ProductSlot>();
            accr.Goods = arg.Rewards[i];

            // Earlier slots get higher depth, so left slots draw over right ones where tight
            // spacing makes them overlap. With 3 rewards the offsets are +10, +5 and +0.
            foreach (var w in slot.GetComponentsInChildren<UIWidget>(true))
                w.depth = w.depth + 5 * (arg.Rewards.Length - 1 - i);
        }

        Title.text = arg.Title;
        Description1.text = arg.Description;

        // Reads Rewards[0], so Rewards must hold at least one entry.
        if (arg.Rewards[0].Type == GoodsType.Character)
            Description2.text = Nls.Str("순위 보상으로 캐릭터가 지급되었습니다.");
        else
            Description2.text = Nls.Format("순위 보상으로 {0} {1}개가 지급되었습니다.", arg.Rewards[0].Type.ToLocaleString(), arg.Rewards[0].Value);
    }
}
