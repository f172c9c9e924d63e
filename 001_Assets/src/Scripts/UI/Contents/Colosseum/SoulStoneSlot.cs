/*
 * Draws one soul stone slot. Setting SoulStoneId looks the stone up in SoulStone.Table, sets the
 * class icon, stars from the character grade and the "/required" label, and loads the icon
 * asynchronously; a missing entry hides all the widgets. Set and Clear write the id, count,
 * inventory id and user id together. A tap calls Clicked, and a press held for 0.5 s with under 30
 * units of drag calls LongPressed through the ProcessClick coroutine; either can be routed to the
 * detail dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class SoulStoneSlot : MonoBehaviour
{
    public UITexture IconImage;

    public UIWidget StarsRoot;
    public UISprite StarImageTemplate;
    public UISprite ClassImage;
    public UILabel CountLabel;
    public UILabel CountMaxLabel;

    public GameObject Frame;

    private int _soulStoneId;
    private float _count;
    /// <summary>
    /// Applied together to the icon, class, stars and both count labels.
    /// </summary>
    private float _alpha = 1;

    public int InventoryItemId;
    public int UserId;

    public System.Action<SoulStoneSlot> Clicked;
    public System.Action<SoulStoneSlot> LongPressed;

    private enum LayoutType
    {
        Empty,
        SoulStone,
    }

    public int SoulStoneId {
        get { return _soulStoneId; }
        set {
            _soulStoneId = value;
            // When TryGet finds no table entry, the empty layout hides every widget.
            var soulStone = SoulStone.Table.TryGet(_soulStoneId);
            if(soulStone != null)
            {
                var c = Character.Table.TryGet(GameCommon.Data.EidHelper.GetCharacterIdFromSoulStoneId(_soulStoneId));
                ClassImage.spriteName = string.Format("CharacterSlot_Class{0}", (int)c.Class);
                SetGrade(c.Grade); // 별 개수 변경

                CountMaxLabel.text = string.Format("/{0}", soulStone.Required);
                // Places the count 2 units left of the max label; a max label at x 60 with width
                // 20 puts the count at 38.
                Utility.SetLocalPositionX(CountLabel.transform, CountMaxLabel.transform.localPosition.x -
                    CountMaxLabel.width - 2);

                G.ResourceManager.LoadSoulStoneIconAsync(_soulStoneId, (id, tex) =>
                {
                    // Ignores late loads when the slot now shows another stone or OnDestroy has
                    // set the id to 0.
                    if(_soulStoneId != (int)id)
                        return;
                    if(tex == null)
                        G.Logger.WarnFormat("<SOULSTONEICON> NO TEXTURE ({0}, {1})", _soulStoneId, id);
                    // A null texture is still assigned after the warning.
                    IconImage.mainTexture = tex;
                    IconImage.gameObject.SetActive(true);
                    RefreshIconImageAlpha();
                });
                SetLayout(LayoutType.SoulStone);
            }
            else
            {
                SetLayout(LayoutType.Empty);
            }
        }
    }

    public float Count {
        get { return _count; }
        set {
            _count = value;
            CountLabel.text = string.Format("{0}", _count);
        }
    }

    public float Alpha {
        get { return _alpha; }
        set {
            _alpha = value;
            RefreshIconImageAlpha();
        }
    }

    private void RefreshIconImageAlpha()
    {
        var c = _alpha;
        IconImage.alpha = c;
        ClassImage.alpha = c;
        StarsRoot.alpha = c;
        CountLabel.alpha = c;
        CountMaxLabel.alpha = c;
    }

    public void Clear()
    {
        // Goes through the SoulStoneId setter, so the layout is redrawn for id 0.
        SoulStoneId = 0;
        Count = 0;
        Alpha = 1;
        InventoryItemId = 0;
        UserId = 0;
    }

    public void Set(int soulStoneId, UserSoulStone soulStone, int inventoryItemId = 0)
    {
        if(soulStone == null)
        {
            Clear();
            return;
        }

        SoulStoneId = soulStoneId;
        Count = soulStone.Count;
        InventoryItemId = inventoryItemId;
        UserId = 0;
    }

    public void SetGrade(int grade)
    {
        // Stars are rebuilt from scratch 15 units apart; grade 3 gives x 0, 15 and 30.
        Utility.DestroyChildAll(StarsRoot.gameObject);

        for(var i = 0; i < grade; ++i)
        {
            var obj = NGUITools.AddChild(StarsRoot.gameObject, StarImageTemplate.gameObject);
            Utility.SetLocalPositionX(obj.transform, i * 15);
            obj.SetActive(true);
        }

        StarsRoot.gameObject.SetActive(true);
    }

    private void SetLayout(LayoutType layout)
    {
        IconImage.gameObject.SetActive(layout != LayoutType.Empty);
        StarsRoot.gameObject.SetActive(layout != LayoutType.Empty);
        ClassImage.gameObject.SetActive(layout != LayoutType.Empty);
        CountLabel.gameObject.SetActive(layout != LayoutType.Empty);
        CountMaxLabel.gameObject.SetActive(layout != LayoutType.Empty);
    }

    protected void OnDestroy()
    {
        // Any icon load still pending then sees an id mismatch and returns.
        _soulStoneId = 0;
    }

    protected void OnPress(bool pressed)
    {
        if(pressed)
        {
            // Starts only if a long-press handler exists. Releasing before 0.5 s stops the
            // coroutine, so a short tap only reaches OnClick.
            if(LongPressed != null && (UICamera.currentTouch != null))
                StartCoroutine("ProcessClick", UICamera.currentTouch);
        }
        else
        {
            StopCoroutine("ProcessClick");
        }
    }

    protected void OnClick()
    {
        if(Clicked != null)
            Clicked(this);
    }

    /// <summary>
    /// 클릭했을 때 Detail Dialog가 뜨도록 한다. 다른 이벤트 핸들러로 대체 가능하다.
    /// </summary>
    public void BindClickToDetailDialog(bool isEnabled = true)
    {
        if(isEnabled)
            Clicked = OnDetailDialog;
        else
            Clicked = null;
    }

    /// <summary>
    /// 롱프레스했을 때 Detail Dialog가 뜨도록 한다. 다른 이벤트 핸들러로 대체 가능하다.
    /// </summary>
    public void BindLongPressToDetailDialog(bool isEnabled = true)
    {
        if(isEnabled)
            LongPressed = OnDetailDialog;
        else
            LongPressed = null;
    }

    private void OnDetailDialog(SoulStoneSlot sender)
    {
        ShowDetailDialog();
    }

    protected IEnumerator ProcessClick(object param)
    {
        var currentTouch = (UICamera.MouseOrTouch)param;
        var startTime = RealTime.time;
        while(RealTime.time - startTime < 0.5f)
        {
            yield return null;
        }

        // Fires only if the touch is still on this slot and has moved under 30 units. Clearing
        // pressed ends the press, so the release is not taken as a click.
        if(currentTouch.current == gameObject)
        {
            if(currentTouch.totalDelta.magnitude < 30)
                LongPressed(this);
            currentTouch.pressed = null;
        }
    }

    public void ShowDetailDialog()
    {
        if(SoulStoneId == 0)
            return;

        // A null handle means no dialog opened, so nothing is set.
        var dialogHandle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if(dialogHandle == null)
            return;
        var dialog = (CharacterDetailDialog)dialogHandle.Dialog;

        //미보유 캐릭터의 경우 StoneID로 detail을 보여줌
        if (InventoryItemId != 0)
            dialog.SetSoulStone(_soulStoneId);
        else
            dialog.SetSoulStone(_soulStoneId);
    }
}
