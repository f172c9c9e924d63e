/*
 * Redeems a character pick ticket attached to a post. OnShow looks up the ticket, fills the title,
 * description and guide portrait, and sizes the paged grid. PageControl calls OnPageShow to fill
 * each page once and OnPageChanged to redraw the page indicator. Slot clicks keep at most one slot
 * selected. The pick button runs PickCharacter, which confirms the choice, sends the use request,
 * shows the acquired items and closes the dialog on success. OnHide clears the selection and the
 * pages.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Character = GameCommon.Data.Character;

public class CharacterPickTicketDialog : UiDialog
{
    public class Argument
    {
        public int PostId;
        public Goods PickTicket;
    }

    public PageControl PageControl;
    public UILabel Title;
    public UILabel Description;
    public CharacterPortrait GuidePortrait;
    public UILabel PageIndicatorLabel;

    private int _postId;
    private int _totalPages;
    private int[] _pickList;
    private CharacterPickSlot _selectedSlot = null;
    /// <summary>
    /// Indexes of pages already filled, so showing a page again does not destroy and rebuild its
    /// slots. The set is emptied on each OnShow.
    /// </summary>
    private HashSet<int> _initializedPages = new HashSet<int>();

    public void Awake()
    {
        // The handlers are wired in Awake so they are in place before OnShow calls SetPage.
        PageControl.OnPageShow = OnPageShow;
        PageControl.OnPageChanged = OnPageChanged;
    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;

        var ticket = CharacterPickTicket.Table.TryGet(arg.PickTicket.Value);
        // An unknown ticket id shows an error box and closes the dialog with a null return value.
        if (ticket == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("잘못된 캐릭터 선택권 입니다."), Nls.Str("오류"));
            Hide(null);
            return;
        }

        _postId = arg.PostId;
        _pickList = ticket.PickList;
        _initializedPages.Clear();

        Title.text = ticket.Name;
        Description.text = ticket.Description;
        GuidePortrait.SetCharacterAsync(10003431, portrait =>
        {
            portrait.PlayAnimation("Idle");
        });

        // Ceiling division by ItemCount, which is 10. Twenty-three ids give 22 / 10 + 1 = 3 pages,
        // and ten ids give 1 page. An empty list also gives 1 page, because -1 / 10 truncates to
        // 0.
        _totalPages = (_pickList.Length - 1)/CharacterPickPage.ItemCount + 1;
        PageControl.SetPageSize(_totalPages);
        PageControl.SetPage(0);
    }

    public override void OnHide()
    {
        _selectedSlot = null;
        PageControl.Clear();
    }

    public void OnPageShow(int index, GameObject go)
    {
        if (!_initializedPages.Contains(index))
        {
            var page = go.GetComponent<CharacterPickPage>();
            // For example, page 2 takes ids 20 to 29.
            var pickPage = _pickList.Skip(index*CharacterPickPage.ItemCount).Take(CharacterPickPage.ItemCount);
            page.SetCharacters(pickPage, OnSlotSelected, PageControl);

            _initializedPages.Add(index);
        }
    }

    public void OnPageChanged(int index, GameObject go)
    {
        var pageNumbers =
            Enumerable.Range(0, _totalPages).Select(
                i => string.Format("[754d39]{0}[-]", i + 1)).ToArray();
        // All numbers use the first colour tag, then the current page is rewritten with the
        // second. With three pages on index 1, the label is "1   2   3" with 2 highlighted.
        pageNumbers[index] = string.Format("[eca474]{0}[-]", index + 1);
        PageIndicatorLabel.text = string.Join("   ", pageNumbers);
    }

    public IEnumerator PickCharacter(int postId, int characterId)
    {
        var ch = Character.Table.TryGet(characterId);
        // The -1 sent when nothing is selected fails this lookup, so the player only gets a
        // prompt.
        if (ch == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("캐릭터를 선택해 주세요."), Nls.Str("캐릭터 선택권"));
            yield break;
        }

        var arg = new CharacterPickTicketConfirmDialog.Argument()
        {
            CharacterId = characterId,
        };
        var handle = G.UiManager.ShowModalRoot<CharacterPickTicketConfirmDialog>(arg, UiManager.ShowModalOption.BlackCurtain);
        yield return StartCoroutine(handle.WaitForHide());
        // Any result other than Ok, including a null one, stops here without sending.
        if (!Equals(handle.ReturnValue, CharacterPickTicketConfirmDialog.Result.Ok))
            yield break;

        G.ClearNewlyAddedItemList();
        G.ClearNewlyCollectedCardList();

        var call = new Communicator.Call(new PqUseCharacterPickTicket { CharacterId = characterId , PostId = postId });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        // A non-negative reply code counts as success. On failure the dialog stays open.
        if (call.Reply.Code >= 0)
        {
            yield return StartCoroutine(G.ShowAcquiredItemsInfo());
            Hide(null);
        }
    }

    public void OnPickButtonClick()
    {
        StartCoroutine(PickCharacter(_postId, _selectedSlot != null ? _selectedSlot.CharacterId : -1));
    }

    /// <summary>
    /// Clicking the selected slot again deselects it. Clicking another slot moves the highlight to
    /// it.
    /// </summary>
    public void OnSlotSelected(CharacterPickSlot slot)
    {
        if (ReferenceEquals(_selectedSlot, slot))
        {
            _selectedSlot.Selected = false;
            _selectedSlot = null;
        }
        else
        {
            if (!ReferenceEquals(_selectedSlot, null))
                _selectedSlot.Selected = false;
            _selectedSlot = slot;
            _selectedSlot.Selected = true;
        }
    }

    public void MoveToLeftPage()
    {
        PageControl.MoveToPage(-1);
    }

    public void MoveToRightPage()
    {
        PageControl.MoveToPage(1);
    }
}
