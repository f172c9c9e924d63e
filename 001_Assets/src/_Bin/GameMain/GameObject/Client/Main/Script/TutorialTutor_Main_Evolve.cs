/*
 * Runs the character-evolution tutorial as a chain of coroutines started from StartTutorial, which
 * stores the shared TutorialTutor_Main handle that every later step uses. The first inventory
 * item's character becomes the evolve base. Unless the inventory already holds a character with
 * the next id, the player is led from the lobby to the evolve tab, may be given materials, and
 * must press the evolve and confirm buttons. When G.Comm is null the inventory is changed locally
 * and a UserItemChangeEvent is raised instead. Inventory and slot input stays locked through
 * SetInventoryClickable between steps and is unlocked only at the end.
 */
using System.Linq;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class TutorialTutor_Main_Evolve : TutorialTutor_Main_Base
{
    private TutorialTutor_Main _tutorMain;
    /// <summary>
    /// Stays -1 unless a matching next-id character is found in StartTutorial; -1 is what makes the
    /// guided sequences run.
    /// </summary>
    private int _evolveBaseCharacterId = -1;
    private int _evolveTargetCharacterId = -1;
    /// <summary>
    /// Fixed UI rectangle used as a clickable hole over the evolve area while materials are handed
    /// out.
    /// </summary>
    private readonly Rect _evolveAreaRect = new Rect { position = new Vector2(-425f, -207f), width = 557f, height = 452f };

    #region 튜토리얼

    public override System.Collections.IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        _tutorMain = tutorMain;

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        // First() throws if the inventory is empty, so at least one item must exist when the
        // tutorial starts.
        _evolveBaseCharacterId = G.Uc.Items.First().Value.CharacterId;
        // If any item's character id equals the base id plus one, the target is read from the
        // base's EvolutionTarget in the table, and the three guided sequences below are skipped.
        if (G.Uc.Items.Any(p => p.Value.CharacterId == _evolveBaseCharacterId + 1))
            _evolveTargetCharacterId = Character.Table[_evolveBaseCharacterId].EvolutionTarget.Id;

        if (_evolveTargetCharacterId == -1)
        {
            _logger.Info("StartSequence: Sequence_EvolveReady");
            yield return StartCoroutine(Sequence_EvolveReady());

            // Materials are granted only when connected and the Inventory tutorial flag is still
            // clear.
            if (G.Comm != null && (G.Uc.User.Tutorial & UserTutorial.Inventory) == 0)
            {
                _logger.Info("StartSequence: Sequence_EvolvePrepare");
                yield return StartCoroutine(Sequence_EvolvePrepare());
            }

            _logger.Info("StartSequence: Sequence_Evolve");
            yield return StartCoroutine(Sequence_Evolve());
        }

        // This check does not depend on whether the sequences ran, so the Evolve step is still
        // reported when they were skipped.
        if ((G.Uc.User.Tutorial & UserTutorial.Evolve) == 0 && G.Comm != null)
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Evolve));
    }

    #endregion

    #region 시퀀스

    private System.Collections.IEnumerator Sequence_EvolveReady()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0),
            Nls.Str("모험은 즐겁게 하고 있나요?") + '\n' + Nls.Str("이번엔 캐릭터 [+tk]진화[-]를 [+tk]알려 드릴게요[-]."), true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("[+tk]나가기[-] 버튼을 눌러서 로비화면으로 이동해 봅시다."), false));

        yield return StartCoroutine(_tutorMain.WaitForTopBarBackButtonClick("Lobby"));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("버튼을 눌러 [+tk]캐릭터 관리[-] 화면으로 이동해 주세요."), false));

        yield return StartCoroutine(_tutorMain.WaitForPageGotoButtonClick("Character", "LobbyCharacterButton"));

        // Locks the inventory and evolve slots so nothing can be dragged while the following
        // messages play.
        SetInventoryClickable(false);

        _tutorMain.Toolkit.HideMessage();

        G.ActivePageNavigator.CurrentPageItem.GetComponent<MainScene_Character>().TabController.SelectTab<MainScene_Character_Evolve>();

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(-10, -232),
            Nls.Str("[+tk]진화[-]를 하면 캐릭터가 멋있어지고 더욱 강력해 집니다."), true));

        var characterData = Character.Table[_evolveBaseCharacterId];

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Format("모험의 주인공 {0}를 진화시켜 볼까요?", "[+tk]" + characterData.Name + "[-]") + '\n' +
             Nls.Format("{0}를 [+tk]선택[-]해 보세요.", characterData.Name), false));

        // The base id came from the first item, so at least that item matches here unless the
        // inventory changed during the earlier waits.
        var evolveItemId = G.Uc.Items.First(p => p.Value.CharacterId == _evolveBaseCharacterId);

        yield return StartCoroutine(WaitForInventoryItemClicked(evolveItemId.Key));
    }

    private System.Collections.IEnumerator Sequence_EvolvePrepare()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(_evolveAreaRect, TutorialVeil.HoleType.RectClickable, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("이녀석을 진화시키려면 [+tk]재료[-]가 필요합니다만...") + '\n' + Nls.Str("가진게 아무것도 없군요?"), true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("이번엔 특별히 제가 드릴게요."), true));

        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Inventory));
        }
        else
        {
            // Each material entry is granted Count times; for example an entry with Count 3
            // produces three GainGoods calls for that character.
            foreach (var material in Character.Table[_evolveBaseCharacterId].EvolutionMaterialIds)
                for (var i = 0; i < material.Count; ++i)
                    G.Uc.GainGoods(Goods.Character(material.Id));

            // Raised after the local grants so the inventory UI picks up the new items, as the
            // server path would.
            G.EventSystem.Trigger(new UserItemChangeEvent());
        }

        SetInventoryClickable(false);

        _tutorMain.Toolkit.HideIndicator();
        _tutorMain.Toolkit.HideMessage();

        yield return new WaitForSeconds(1.0f);
    }

    private System.Collections.IEnumerator Sequence_Evolve()
    {
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(195, 235),
            Nls.Str("그럼 어서 [+tk]진화하기[-] 버튼을 눌러보세요!"), false));

        var evolveButton = _tutorMain.GetTutorialAnchor("EvolveButton");

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(evolveButton.gameObject, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        // Short pause after the evolve press before the confirm dialog's button is looked up.
        yield return new WaitForSeconds(0.2f);

        var gachaConfirmButton = _tutorMain.GetTutorialAnchor("CharacterMessageButton").GetComponent<UIButton>();
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(gachaConfirmButton.gameObject, TutorialVeil.HoleType.RectClickable,
            TutorialIndicator.Type.Upper));

        if (G.Comm != null)
        {
            yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.Evolve));
        }
        else
        {
            // Offline, the first item's evolution target replaces the whole inventory: items are
            // cleared and only the evolved character is added.
            var target = G.Uc.Items.First().Value.Character.EvolutionTarget.Id;

            G.Uc.Items.Clear();
            G.Uc.GainItem(target);

            G.EventSystem.Trigger(new UserItemChangeEvent());
        }

        _tutorMain.Toolkit.HideMessage();
        _tutorMain.Toolkit.HideVeil();
        _tutorMain.Toolkit.HideIndicator();

        // Polled once per frame so the compliment is not shown until the evolution cut scene has
        // finished.
        while (G.CutSceneManager.IsPlayingCutScene)
            yield return null;

        _tutorMain.Toolkit.SplashCompliment();

        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0),
            Nls.Str("진화된 캐릭터가 얼마나 강해졌나 궁금하지 않나요?") + '\n' + Nls.Str("그럼 다음 모험도 계속 힘내서 gogo!"), true));

        // The only place input is unlocked again, after every guided step is done.
        SetInventoryClickable(true);

        yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
    }

    #endregion

    #region 헬퍼 메서드

    /// <summary>
    /// Toggles the inventory input mode and the BoxColliders on the base slot, the evolve slot and
    /// every material slot's character slot. clickableItemIdWhenDisabled is passed through to
    /// SetInventoryInputMode, and -1 means no exception is requested.
    /// </summary>
    void SetInventoryClickable(bool value, int clickableItemIdWhenDisabled = -1)
    {
        var inventory = _tutorMain.GetTutorialAnchor("CharacterInventory").GetComponent<Inventory>();
        var evolveScene = _tutorMain.GetTutorialAnchor("MainSceneEvolve").GetComponent<MainScene_Character_Evolve>();

        _tutorMain.SetInventoryInputMode(inventory, value, clickableItemIdWhenDisabled);

        evolveScene.BaseSlot.GetComponent<BoxCollider>().enabled = value;
        evolveScene.EvolveSlot.GetComponent<BoxCollider>().enabled = value;

        foreach (var slot in evolveScene.MaterialSlots.GetComponentsInChildren<EvolveMaterialSlotTemplateAccessor>())
        {
            slot.CharacterSlot.GetComponent<BoxCollider>().enabled = value;
        }
    }

    /// <summary>
    /// Forces the player to pick one inventory item as the evolve base. It locks input, scrolls the
    /// item into view, re-applies the lock with this item id as the exception, and opens a
    /// clickable veil hole over the item's slot frame. It then polls each frame until the evolve
    /// scene reports a base item and locks everything again.
    /// </summary>
    private System.Collections.IEnumerator WaitForInventoryItemClicked(int itemId)
    {
        SetInventoryClickable(false);

        var inventory = _tutorMain.GetTutorialAnchor("CharacterInventory").GetComponent<Inventory>();
        var evolveScene = _tutorMain.GetTutorialAnchor("MainSceneEvolve").GetComponent<MainScene_Character_Evolve>();

        // Scrolling comes before GetItemShown so that the slot being fetched is the one now in
        // view.
        inventory.SetViewPositionToItem(itemId);

        SetInventoryClickable(false, itemId);

        var itemSlot = inventory.GetItemShown(itemId).GetComponent<InventorySlotAccessor>();
        var rect = _tutorMain.Toolkit.GetWidgetRect(itemSlot.CharacterSlot.Frame);

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(rect, TutorialVeil.HoleType.RectClickable,TutorialIndicator.Type.Upper));

        _tutorMain.Toolkit.Indicator.Play(TutorialIndicator.Type.Upper, itemSlot.CharacterSlot.gameObject);

        // Completes on any base item being set, not specifically on itemId; only the veil hole and
        // the input exception steer the choice.
        while (!evolveScene.IsBaseItem)
            yield return null;

        _tutorMain.Toolkit.HideIndicator();

        SetInventoryClickable(false);
    }
    #endregion




}
