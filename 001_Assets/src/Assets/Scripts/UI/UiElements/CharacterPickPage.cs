/*
 * Fills one page of the character pick grid. It first destroys the old slots, then always creates
 * RowCount × ColumnCount slots from the template, placed ItemSize apart rightward and downward.
 * Slots are filled row-major, so i 1, j 2 is index 7 at (260, -130). Slots past the end of the id
 * list get -1 and stay empty. Each slot receives the selection callback and forwards drags to the
 * given target.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterPickPage : MonoBehaviour
{
    public const int RowCount = 2;
    public const int ColumnCount = 5;
    public const int ItemCount = RowCount * ColumnCount;
    public const int ItemSize = 130;

    public GameObject CharacterPickSlotTemplate;
    public GameObject CharacterPickSlots;

    public void SetCharacters(IEnumerable<int> charactersIds, System.Action<CharacterPickSlot> selectCallback, IDragForwardTarget dragForwardTarget)
    {
        Utility.DestroyChildAll(CharacterPickSlots);

        var charactersArray = charactersIds.ToArray();
        for (int i = 0; i < RowCount; ++i)
        {
            for (int j = 0; j < ColumnCount; ++j)
            {
                var go = NGUITools.AddChild(CharacterPickSlots, CharacterPickSlotTemplate);
                Utility.SetLocalPositionXY(go.transform, j * ItemSize, -i * ItemSize);
                go.SetActive(true);
                var cps = go.GetComponent<CharacterPickSlot>();
                var index = i * ColumnCount + j;
                cps.CharacterId = index < charactersArray.Length ? charactersArray[index] : -1;
                cps.OnSlotSelected = selectCallback;
                cps.Accessor.CharacterSlot.GetComponent<UIDragForwarder>().Target = dragForwardTarget;
            }
        }
    }
}
