/*
 * Runs the character-raise (enhancement) tutorial. StartTutorial stores the shared
 * TutorialTutor_Main handle and runs three coroutines in order: ready, prepare and raise. The
 * first inventory item's character is the base. The player is led from the lobby to the raise tab,
 * selects the base, may receive element-specific materials and must click each one in, then
 * presses raise and confirm. Offline (G.Comm null) the inventory is edited locally and a
 * UserItemChangeEvent is raised. SetInventoryClickable keeps inventory and slot input locked
 * between guided clicks, and input is unlocked only in the final step.
 */
using System.Linq;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class TutorialTutor_Main_Raise : TutorialTutor_Main_Base
{
    private TutorialTutor_Main _tutorMain;
    private int _raiseBaseCharacterId = -1;
    /// <summary>
    /// Fixed UI rectangle used as a clickable hole over the raise area while materials are handed
    /// out.
    /// </summary>
    private readonly Rect _raiseAreaRect = new Rect { position = new Vector2(-425f, -207f), width = 557f, height = 452f };

    #region 튜토리얼

    public override System.Collections.IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        _tutorMain = tutorMain;

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        // First() throws on an empty inventory, so the tutorial expects at least one item.
        _raiseBaseCharacterId = G.Uc.Items.First().Value.CharacterId;

        _logger.Info("StartSequence: Sequence_RaiseReady");
        yield return StartCoroutine(Sequence_RaiseReady());

        // Material handout and clicking happen only when connected and the Raise flag is still
        // clear, so Sequence_Raise can run without them.
        if (G.Comm != null && (G.Uc.User.Tutorial & UserTutorial.Raise) == 0)
        {
            _logger.Info("StartSequence: Sequence_RaisePrepare");
            yield return StartCoroutine(Sequence_RaisePrepare());
        }

        _logger.Info("StartSequence: Sequence_Raise");
        yield return StartCoroutine(Sequence_Raise());

        // Reports the Item step if it is still unset, even though Sequence_Raise may already have
        // reported it when connected.
        if ((G.Uc.User.Tutorial & UserTutorial.Item) == 0 && G.Comm != null)
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Item));
    }

    #endregion

    #region 시퀀스

    private System.Collections.IEnumerator Sequence_RaiseReady()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0), Nls.Str("배우는 속도가 빠른걸요.") + '\n' +
            Nls.Str("이제는 [+tk]강화[-]에 대해 알려 드릴게요."), true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("[+tk]나가기[-] 버튼을 눌러서 로비화면으로 이동해 봅시다."), false));

        yield return StartCoroutine(_tutorMain.WaitForTopBarBackButtonClick("Lobby"));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("버튼을 눌러 [+tk]캐릭터 관리[-] 화면으로 이동해 주세요."), false));

        yield return StartCoroutine(_tutorMain.WaitForPageGotoButtonClick("Character", "LobbyCharacterButton"));

        // Locks input before the tab switch so nothing can be moved while the prompt is shown.
        SetInventoryClickable(false);

        _tutorMain.Toolkit.HideMessage();

        G.ActivePageNavigator.CurrentPageItem.GetComponent<MainScene_Character>().TabController.SelectTab<MainScene_Character_Raise>();

        var characterData = Character.Table[_raiseBaseCharacterId];

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(-10, -232),
            Nls.Format("모험의 주인공 {0}를 강화시켜 볼까요?", "[+tk]" + characterData.Name + "[-]") + '\n' +
            Nls.Format("{0}를 [+tk]선택[-]해 보세요.", characterData.Name), true));

        // A match normally exists because the base id was read from the first item.
        var targetItem = G.Uc.Items.First(p => p.Value.CharacterId == _raiseBaseCharacterId);
        yield return StartCoroutine(WaitForInventoryItemClicked(targetItem.Key));
    }

    private System.Collections.IEnumerator Sequence_RaisePrepare()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(_raiseAreaRect, TutorialVeil.HoleType.RectClickable, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("[+tk]강화[-]할 재료를 넣을 차례로군요?") + '\n' + Nls.Str("제가 이번만 [+tk]재료[-]를 넣어드릴게요."), true));

        // The row is picked by the base character's element value minus 2; for example an element
        // whose int value is 3 selects row 1. A value below 2 would index outside the array.
        var materialIds = GameRule.Data.RaiseTutorialMaterialIds[(int)Character.Table[_raiseBaseCharacterId].Element - 2];

        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Raise));
        }
        else
        {
            // Offline, each listed material id is granted once, then the event refreshes the
            // inventory UI.
            foreach (var materialId in materialIds)
                G.Uc.GainGoods(Goods.Character(materialId));

            G.EventSystem.Trigger(new UserItemChangeEvent());
        }

        // Only the first material's name is used in the message, even when several are granted.
        var material = Character.Table[materialIds.First()];

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(155, 274),
            Nls.Format("마침 건강에 좋은{0}이 있네요~", "[+tk]" + material.Name + "[-]") + " " +
            Nls.Format("{0}은 영양가가 끝내줘서 강화시에 경험치를 왕창 준답니다.", "[+tk]" + material.Name + "[-]"), false));

        // The highest item keys are treated as the materials just granted: keys are sorted
        // descending and as many are kept as there are material ids, then re-sorted ascending. For
        // example, keys {1,5,7,9} with two materials become 9,7, then 7,9, and are clicked in that
        // order.
        var itemIds = G.Uc.Items.Keys.ToList();
        itemIds.Sort((x, y) => y.CompareTo(x));
        itemIds = itemIds.Take(materialIds.Length).ToList();
        itemIds.Sort();

        // Each material must be clicked in one at a time before the next one is highlighted.
        foreach (var itemId in itemIds)
            yield return StartCoroutine(WaitForMaterialItemClicked(itemId));

        SetInventoryClickable(false);

        _tutorMain.Toolkit.HideIndicator();
        _tutorMain.Toolkit.HideMessage();

        yield return new WaitForSeconds(1.0f);
    }

    private System.Collections.IEnumerator Sequence_Raise()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(195, 235),
            Nls.Str("그럼 어서 [+tk]강화하기[-] 버튼을 눌러보세요!"), false));

        var raiseButton = _tutorMain.GetTutorialAnchor("RaiseButton");
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(raiseButton.gameObject, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        // Short pause after the raise press before the confirm dialog's button is looked up.
        yield return new WaitForSeconds(0.2f);

        var gachaConfirmButton = _tutorMain.GetTutorialAnchor("CharacterMessageButton").GetComponent<UIButton>();
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(gachaConfirmButton.gameObject, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Item));
        }
        else
        {
            // Offline, the whole inventory is emptied rather than removing only the consumed
            // items.
            G.Uc.Items.Clear();

            G.EventSystem.Trigger(new UserItemChangeEvent());
        }

        _tutorMain.Toolkit.HideMessage();
        _tutorMain.Toolkit.HideVeil();
        _tutorMain.Toolkit.HideIndicator();

        #region 합성 성공 컷신 재생까지 대기

        // Waits for the result modal to open, hides the veil while it is shown so it does not
        // cover it, and restores the veil once the modal has closed.
        while (G.UiManager.GetLastModalHandle() == null)
            yield return null;

        _tutorMain.Toolkit.Veil.gameObject.SetActive(false);

        while (G.UiManager.GetLastModalHandle() != null)
            yield return null;

        _tutorMain.Toolkit.Veil.gameObject.SetActive(true);

        #endregion

        _tutorMain.Toolkit.SplashCompliment();

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0),
            Nls.Str("강화된 캐릭터가 얼마나 강해졌을까요?") + '\n' + Nls.Str("모험은 계속됩니다!"), true));

        // The only place input is unlocked again, after every guided step is done.
        SetInventoryClickable(true);

        yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
    }

    #endregion

    #region 헬퍼 메서드

    /// <summary>
    /// Toggles the inventory input mode and the BoxColliders on the base slot and on each material
    /// slot's character slot. clickableItemIdWhenDisabled is passed to SetInventoryInputMode, and
    /// -1 means no exception is requested.
    /// </summary>
    void SetInventoryClickable(bool value, int clickableItemIdWhenDisabled = -1)
    {
        var inventory = _tutorMain.GetTutorialAnchor("CharacterInventory").GetComponent<Inventory>();
        var raiseScene = _tutorMain.GetTutorialAnchor("MainSceneRaise").GetComponent<MainScene_Character_Raise>();

        _tutorMain.SetInventoryInputMode(inventory, value, clickableItemIdWhenDisabled);

        raiseScene.BaseSlot.GetComponent<BoxCollider>().enabled = value;

        foreach (var slot in raiseScene.MaterialSlots.GetComponentsInChildren<RaiseMaterialTemplateAccessor>())
        {
            slot.CharacterSlot.GetComponent<BoxCollider>().enabled = value;
        }
    }

    /// <summary>
    /// Same flow as the material version, but it finishes when the raise scene reports any base
    /// item, not necessarily itemId.
    /// </summary>
    private System.Collections.IEnumerator WaitForInventoryItemClicked(int itemId)
    {
        SetInventoryClickable(false);

        var inventory = _tutorMain.GetTutorialAnchor("CharacterInventory").GetComponent<Inventory>();
        var raiseScene = _tutorMain.GetTutorialAnchor("MainSceneRaise").GetComponent<MainScene_Character_Raise>();

        inventory.SetViewPositionToItem(itemId);

        // Lock is re-applied after scrolling with this item id, so only that item stays clickable.
        SetInventoryClickable(false, itemId);

        var itemSlot = inventory.GetItemShown(itemId).GetComponent<InventorySlotAccessor>();
        var rect = _tutorMain.Toolkit.GetWidgetRect(itemSlot.CharacterSlot.Frame);

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(rect, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        _tutorMain.Toolkit.Indicator.Play(TutorialIndicator.Type.Upper, itemSlot.CharacterSlot.gameObject);

        while (!raiseScene.IsBaseItem)
            yield return null;

        _tutorMain.Toolkit.HideIndicator();

        SetInventoryClickable(false);
    }

    /// <summary>
    /// Guides one material click. It scrolls to the item, leaves only that item clickable, veils
    /// around its slot frame and points at it. It then polls until the scene's MaterialCount
    /// differs from the value captured before waiting.
    /// </summary>
    private System.Collections.IEnumerator WaitForMaterialItemClicked(int itemId)
    {
        SetInventoryClickable(false);

        var inventory = _tutorMain.GetTutorialAnchor("CharacterInventory").GetComponent<Inventory>();
        var raiseScene = _tutorMain.GetTutorialAnchor("MainSceneRaise").GetComponent<MainScene_Character_Raise>();

        inventory.SetViewPositionToItem(itemId);

        SetInventoryClickable(false, itemId);

        var itemSlot = inventory.GetItemShown(itemId).GetComponent<InventorySlotAccessor>();
        var rect = _tutorMain.Toolkit.GetWidgetRect(itemSlot.CharacterSlot.Frame);

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(rect, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        _tutorMain.Toolkit.Indicator.Play(TutorialIndicator.Type.Upper, itemSlot.CharacterSlot.gameObject);

        var materialCount = raiseScene.MaterialCount;

        // Any change counts, an increase or a decrease, so the loop cannot distinguish which item
        // caused it.
        while (materialCount == raiseScene.MaterialCount)
            yield return null;

        _tutorMain.Toolkit.HideIndicator();

        SetInventoryClickable(false);
    }

    #endregion
}
