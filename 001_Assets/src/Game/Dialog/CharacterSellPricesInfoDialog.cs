/*
 * OnShow builds one slot per star grade found among base, non-material characters, stacking
 * SlotTemplate copies downward. Each grade's characters are split into gacha-only ones and the
 * rest. Each side shows the highest SellMedal among its characters, and the side is hidden when it
 * has none. Slots are destroyed on both show and hide, so reopening starts from an empty list.
 */
using System.Linq;
using GameCommon.Data;

// What selling a character gives, by its star grade: the medals for a character found in the adventure and for one
// that only the gacha gives.
public class CharacterSellPricesInfoDialog : UiDialog
{
    private const float SlotHeight = 90f;

    public UnityEngine.GameObject Slots;
    public CharacterSellPriceInfoTemplateAccessor SlotTemplate;

    public override void OnShow(object param)
    {
        Utility.DestroyChildAll(Slots);
        SlotTemplate.gameObject.SetActive(false);

        var characters = Character.Table.Values.Where(c => c.IsBaseCharacter && !c.IsMaterial).ToList();
        var grades = characters.Select(c => c.Grade).Distinct().OrderBy(g => g).ToList();
        for (var i = 0; i < grades.Count; i++)
        {
            var grade = grades[i];
            var ofGrade = characters.Where(c => c.Grade == grade).ToList();
            var gachaOnly = ofGrade.Where(IsGachaOnly).ToList();
            var normal = ofGrade.Except(gachaOnly).ToList();

            var go = NGUITools.AddChild(Slots, SlotTemplate.gameObject);
            go.SetActive(true);
            // Slots are placed by hand, SlotHeight apart, e.g. grade index 2 sits at y = -180.
            go.transform.SetLocalPositionY(-SlotHeight * i);
            var slot = go.GetComponent<CharacterSellPriceInfoTemplateAccessor>();

            UiUtility.SetStarGradeInfoLeft(slot.StarsRoot, slot.StarTemplate.gameObject, grade, 20f);
            // DefaultIfEmpty(-1) turns an empty group into -1, which SetPrice hides, while a real
            // price of 0 still shows.
            SetPrice(slot.Normal, slot.Normal_ProductSlot, slot.Normal_CountLabel, normal.Select(c => c.SellMedal).DefaultIfEmpty(-1).Max());
            SetPrice(slot.GachaOnly, slot.GachaOnly_ProductSlot, slot.GachaOnly_CountLabel, gachaOnly.Select(c => c.SellMedal).DefaultIfEmpty(-1).Max());
            // The divider line shows under every slot but the last.
            slot.Line.gameObject.SetActive(i < grades.Count - 1);
        }
    }

    private static bool IsGachaOnly(Character character)
    {
        // A character obtainable from neither the ruby gacha nor any stage is not gacha-only, so
        // it falls into the normal group.
        return character.IsObtainableByRubyGacha() && !character.GetObtainableStages().Any();
    }

    private static void SetPrice(UnityEngine.GameObject root, ProductSlot productSlot, UILabel countLabel, int medal)
    {
        root.SetActive(medal >= 0);
        if (medal < 0)
        {
            return;
        }
        productSlot.Goods = Goods.Medal(medal);
        countLabel.text = string.Format("x{0}", medal);
    }

    public override void OnHide()
    {
        Utility.DestroyChildAll(Slots);
    }
}
