/*
 * Runs a developer tab page that grants, deletes and rolls characters through dev-only server
 * requests. Picking an item in the shared Inventory stores its id, copies its character id into
 * the create input and names it in two labels, and the inventory renderer then marks that item.
 * The create, evolve-material, delete and gacha buttons each build a request and run it as a
 * coroutine through G.ChannelSend, and each does nothing when G.Comm is null. Only the gacha path
 * reads the reply, showing the rolled character ids in a modal dialog.
 */
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TemplateTable;
public class MainScene_Character_Dev : TabPage
{
    public UIInput CreateCharacterIdInput;

    public UIInput RubyGachaCountInput;
    public UIInput FameGachaCountInput;

    public UILabel EvolveMaterialLabel;
    public UILabel DeleteCharacterLabel;

    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;

    /// <summary>
    /// Id of the selected inventory item, or 0 when nothing is selected. The evolve-material and
    /// delete buttons refuse to act on 0, and OnItemShown compares every drawn item against it.
    /// </summary>
    private int _selectedItemId;

    public override void OnPageLoad()
    {
    }
    public override void OnPageShow(object parameter)
    {
        // Makes the character inventory visible and hides the soul stone inventory.
        if (!Inventory.gameObject.activeSelf)
            Inventory.gameObject.SetActive(true);
        if (SoulStoneInventory.gameObject.activeSelf)
            SoulStoneInventory.gameObject.SetActive(false);

        // Registers OnItemSelected and OnItemShown as the inventory's callbacks, so selection and
        // per-item drawing both come back to this page.
        Inventory.Bind(OnItemSelected, OnItemShown, false, true);
        Inventory.SortDropDown.SetValue((int)Data.ItemSort.Criteria.Rarity, "InventorySortValue_Dev");
    }
    public override void OnPageHide(bool onDestroy)
    {
        if (!onDestroy)
        {
            // Runs the selection handler with id 0, which clears the stored id, input and labels
            // whenever no item is found for that id.
            OnItemSelected(0);
        }
    }
    private void OnItemSelected(int itemId)
    {
        // When a real item is found, its id, character id and name fill the fields; otherwise
        // everything is reset to 0 or empty.
        UserItem userItem = G.Uc.GetItem(itemId);
        if (userItem != null)
        {
            _selectedItemId = itemId;
            CreateCharacterIdInput.value = userItem.CharacterId.ToString();
            EvolveMaterialLabel.text = string.Format("{0}({1})", userItem.GetDescriptor().Name, itemId);
            DeleteCharacterLabel.text = string.Format("{0}({1})", userItem.GetDescriptor().Name, itemId);
        }
        else
        {
            _selectedItemId = 0;
            CreateCharacterIdInput.value = string.Empty;
            EvolveMaterialLabel.text = string.Empty;
            DeleteCharacterLabel.text = string.Empty;
        }

        // Redraws every item so the previous selection loses its marks and the new one gains them
        // through OnItemShown.
        Inventory.RefreshItemAll();
    }
    /// <summary>
    /// Called by the inventory for each item it draws. Only the item matching _selectedItemId gets
    /// the overlay and toggle flags; flags on other items are left as passed in.
    /// </summary>
    private void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
    {
        if (itemId == _selectedItemId)
        {
            flags |= Inventory.ItemShowFlags.IsOverlay;
            flags |= Inventory.ItemShowFlags.ToggleVisible;
        }
    }

    /// <summary>
    /// The three create buttons differ only in flags: level 1, maximum level, or maximum level plus
    /// maximum transcendence.
    /// </summary>
    public void OnCreateButtonClick()
    {
        CreateItem(false, false);
    }
    public void OnCreateButton2Click()
    {
        CreateItem(true, false);
    }
    public void OnCreateButton3Click()
    {
        CreateItem(true, true);
    }
    /// <summary>
    /// Builds one grant entry. Materials never get transcendence. With illustrative values MaxLevel
    /// 60, TranscendenceMax 5 and factor 2, both flags give level 70, power level 10 and
    /// transcendence 5. Level max alone gives 60, 10 and 0, and neither flag gives 1, 0 and 0.
    /// </summary>
    private PqDevGainItem.Item GetItemWithMaxInfo(Character character, bool isLevelMax, bool isTranscendenceMax)
    {
        if (character.IsMaterial)
            isTranscendenceMax = false;

        int maxLevel = character.MaxLevel;
        if (isTranscendenceMax)
            maxLevel += (short)(GameRule.Data.TranscendenceMax * GameRule.Data.TranscendenceLevelFactor);

        short level = (short)(isLevelMax ? maxLevel : 1);
        short powerLevel = (short)(isLevelMax ? 10 : 0);
        byte transcendence = (byte)(isTranscendenceMax ? GameRule.Data.TranscendenceMax : 0);

        return new PqDevGainItem.Item
        {
            CharacterId = character.Id,
            Level = level,
            PowerLevel = powerLevel,
            Transcendence = transcendence,
        };
    }
    private void CreateItem(bool isLevelMax, bool isTranscendenceMax)
    {
        int id;
        // Input that is not a valid integer is ignored without any message.
        if (int.TryParse(CreateCharacterIdInput.value, out id))
        {
            // An id missing from the character table shows an error box and sends nothing.
            Character character = Character.Table.TryGet(id);
            if (character == null)
            {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("찾을 수 없는 캐릭터입니다."), Core.Utility.Nls.Str("오류"));
                return;
            }

            PqDevGainItem.Item item = GetItemWithMaxInfo(character, isLevelMax, isTranscendenceMax);
            List<PqDevGainItem.Item> list = new List<PqDevGainItem.Item>();
            list.Add(item);
            StartCoroutine(ProcessDevGainItem(list));
        }
    }
    private IEnumerator ProcessDevGainItem(List<PqDevGainItem.Item> items)
    {
        // Without a communicator, no request is built or sent.
        if (G.Comm == null)
            yield break;
        var call = new Communicator.Call(new PqDevGainItem
        {
            Items = items,
        });

        // Waits until the send coroutine finishes, so the caller's yield covers the whole round
        // trip.
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
    }

    public void OnCreateEvolveMaterialClick()
    {
        if (_selectedItemId == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("아이템이 선택되지 않았습니다."), Core.Utility.Nls.Str("오류"));
            return;
        }
        // A non-zero id can still be stale, because the item may have left G.Uc.Items after it was
        // selected.
        if (!G.Uc.Items.ContainsKey(_selectedItemId))
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("선택한 아이템이 존재하지 않습니다."), Core.Utility.Nls.Str("오류"));
            return;
        }
        Character itemDesc = G.Uc.Items[_selectedItemId].GetDescriptor();
        // A missing descriptor or an empty material list ends with an error box and no request.
        if (itemDesc == null || itemDesc.EvolutionMaterialIds == null
            || itemDesc.EvolutionMaterialIds.Length == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("진화 재료를 찾을 수 없습니다."), Core.Utility.Nls.Str("오류"));
            return;
        }

        StartCoroutine(ProcessCreateEvolveMaterial(itemDesc));
    }
    private IEnumerator ProcessCreateEvolveMaterial(Character itemDesc)
    {
        if (G.Comm == null)
            yield break;
        var items = new List<PqDevGainItem.Item>();
        // Expands each material entry into Count separate level 1 entries. For example, entries
        // {A, 2} and {B, 1} give the three entries A, A and B in a single request.
        foreach (CharacterAndCount materialIdAndCount in itemDesc.EvolutionMaterialIds)
        {
            for (int i = 0; i < materialIdAndCount.Count; i++)
            {
                items.Add(new PqDevGainItem.Item
                {
                    CharacterId = materialIdAndCount.Id,
                    Level = 1,
                    PowerLevel = 0,
                });
            }
        }

        yield return StartCoroutine(ProcessDevGainItem(items));
    }
    public void OnDeleteButtonClick()
    {
        if (_selectedItemId == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("아이템이 선택되지 않았습니다."), Core.Utility.Nls.Str("오류"));
            return;
        }
        if (!G.Uc.Items.ContainsKey(_selectedItemId))
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("이미 삭제된 아이템입니다."), Core.Utility.Nls.Str("오류"));
            return;
        }

        // Deletion sends a list even for a single item, so the same coroutine also serves the
        // delete-all button.
        var itemIds = new List<int>();
        itemIds.Add(_selectedItemId);
        StartCoroutine(ProcessDevDeleteItems(itemIds));
    }
    private IEnumerator ProcessDevDeleteItems(List<int> itemIds)
    {
        if (G.Comm == null)
            yield break;
        var call = new Communicator.Call(new PqDevDeleteItem
        {
            ItemIds = itemIds,
        });

        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
    }

    public void OnCreateAllButtonClick()
    {
        CreateAllItem(false, false);
    }
    public void OnCreateAllButton2Click()
    {
        CreateAllItem(true, false);
    }
    public void OnCreateAllButton3Click()
    {
        CreateAllItem(true, true);
    }
    private void CreateAllItem(bool isLevelMax, bool isTranscendenceMax)
    {
        // Grants one entry for every table character with CardId above 0, all using the same level
        // and transcendence choice.
        List<PqDevGainItem.Item> list = Character.Table.Values
            .Where(c => c.CardId > 0)
            .Select(c => GetItemWithMaxInfo(c, isLevelMax, isTranscendenceMax))
            .ToList();
        StartCoroutine(ProcessDevGainItem(list));
    }
    public void OnDeleteAllButtonClick()
    {
        // Collects every owned item id that IsItemInTeam reports as not in a team. If none remain,
        // an error box is shown instead of sending an empty request.
        List<int> itemIdList = G.Uc.Items.Where(p => !G.Uc.IsItemInTeam(p.Key)).Select(p => p.Key).ToList();
        if (itemIdList.Count == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("삭제할 캐릭터가 없습니다."), Core.Utility.Nls.Str("오류"));
            return;
        }

        StartCoroutine(ProcessDevDeleteItems(itemIdList));
    }

    public void OnRubyGachaButtonClick()
    {
        short count;
        // Input that is non-numeric or outside the short range, such as 40000, is ignored.
        if (short.TryParse(RubyGachaCountInput.value, out count))
            StartCoroutine(ProcessGacha(EidTable.ShopProduct.RubyGacha, count));
    }
    public void OnFameGachaButtonClick()
    {
        short count;
        if (short.TryParse(FameGachaCountInput.value, out count))
            StartCoroutine(ProcessGacha(EidTable.ShopProduct.FameGacha, count));
    }
    private IEnumerator ProcessGacha(int productId, short count)
    {
        if (G.Comm == null)
            yield break;
        var call = new Communicator.Call(new PqDevGacha
        {
            ProductId = productId,
            Count = count,
        });

        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        // A null reply message still opens the dialog, with an empty id list.
        var reply = (PrDevGacha)call.Reply.Message;
        G.UiManager.ShowModalRoot<DevGachaResultDialog>(new DevGachaResultDialog.Argument { CharacterIds = reply != null ? reply.CharacterIds : new List<int>() },
            UiManager.ShowModalOption.BlackCurtain);
    }

}
