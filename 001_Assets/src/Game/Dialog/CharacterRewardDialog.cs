using Core.Utility;
using GameCommon.Data;

// Shows a character the user received (when its acquisition cut scene is not played again).
public class CharacterRewardDialog : UiDialog
{
    public class Argument
    {
        public Goods Goods;
    }

    public ProductSlot ProductSlot;
    public UILabel NameLabel;
    public UILabel MessageLabel;

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        ProductSlot.Goods = arg.Goods;

        var character = Character.Table.TryGet(arg.Goods.Value);
        NameLabel.text = character != null ? character.Name : string.Empty;
        MessageLabel.text = Nls.Format("{0}을(를) 획득했습니다.", NameLabel.text);
    }
}
