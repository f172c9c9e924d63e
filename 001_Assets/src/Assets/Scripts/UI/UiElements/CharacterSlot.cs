/*
 * Setting CharacterId is the step that redraws a slot. It looks the character up and hides every
 * part when none is found; otherwise it sets the class sprite, stars, level and power text, and
 * starts an icon load whose callback checks that the slot still shows that id. Set and Clear write
 * the level and power fields first and assign CharacterId last, so one redraw covers them all. A
 * press runs a timed coroutine that either fires LongPressed and swallows the release, or is
 * stopped on release so the click goes through.
 */
using System;
using System.Collections;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

// The slot that shows one character card: icon, class, grade stars, level and power level. It holds either an
// inventory item (Set) or a bare character with its values (CharacterId, Level, ...). A click calls Clicked, a long
// press LongPressed; the Bind* methods point them at the character detail dialog.
public class CharacterSlot : MonoBehaviour
{
    public UITexture IconImage;
    public UIWidget StarsRoot;
    public UISprite StarImageTemplate;
    public UISprite ClassImage;
    public UILabel LevelText;
    public UILabel LevelLabel;
    public UILabel PowerLabel;
    public UILabel PowerLabelShadow;
    public GameObject Frame;

    public int InventoryItemId;
    public int UserId;

    public Action<CharacterSlot> Clicked;
    public Action<CharacterSlot> LongPressed;

    private int _characterId;
    private short _level = 1;
    private short _powerLevel;
    private float _alpha = 1f;
    /// <summary>
    /// Stays false until BindLongPressToDetailDialog sets it, so a slot bound only for clicks opens
    /// the bare character page.
    /// </summary>
    private bool _showFullInfo;

    public int Exp;
    public byte Transcendence;
    public int AwakeningData;

    public int CharacterId
    {
        get { return _characterId; }
        set
        {
            _characterId = value;
            var character = Character.Table != null ? Character.Table.TryGet(_characterId) : null;
            if (character == null)
            {
                SetVisible(false);
                return;
            }

            ClassImage.spriteName = string.Format("CharacterSlot_Class{0}", (int)character.Class);
            SetGrade(character.Grade);
            SetVisible(true);
            RefreshLevel();
            RefreshPowerLevel();

            G.ResourceManager.LoadCharacterIconAsync(_characterId, (id, tex) =>
            {
                // this == null is Unity's check for a destroyed object. The id mismatch drops an
                // icon that arrives after the slot was given another character; OnDestroy zeroes
                // the id for the same reason.
                if (this == null || _characterId != (int)id)
                {
                    return;
                }
                IconImage.mainTexture = tex;
                IconImage.gameObject.SetActive(true);
                // The icon may arrive after Alpha was set, so the current alpha is applied again.
                RefreshAlpha();
            });
        }
    }

    public short Level
    {
        get { return _level; }
        set
        {
            _level = value;
            RefreshLevel();
        }
    }

    public short PowerLevel
    {
        get { return _powerLevel; }
        set
        {
            _powerLevel = value;
            RefreshPowerLevel();
        }
    }

    public float Alpha
    {
        get { return _alpha; }
        set
        {
            _alpha = value;
            RefreshAlpha();
        }
    }

    public void Set(UserItem item, int inventoryItemId = 0)
    {
        if (item == null)
        {
            Clear();
            return;
        }

        InventoryItemId = inventoryItemId;
        UserId = 0;
        Exp = item.Exp;
        Transcendence = item.Transcendence;
        AwakeningData = item.AwakeningData;
        // Backing fields, not the properties, so the labels are refreshed only once, by the
        // CharacterId setter below.
        _level = item.Level;
        _powerLevel = item.PowerLevel;
        CharacterId = item.CharacterId;
    }

    public void Clear()
    {
        InventoryItemId = 0;
        UserId = 0;
        Exp = 0;
        Transcendence = 0;
        AwakeningData = 0;
        _level = 1;
        _powerLevel = 0;
        CharacterId = 0;
        // Through the property, so every widget's alpha returns to 1 at once.
        Alpha = 1f;
    }

    private void SetVisible(bool visible)
    {
        IconImage.gameObject.SetActive(visible);
        ClassImage.gameObject.SetActive(visible);
        StarsRoot.gameObject.SetActive(visible);
        LevelText.gameObject.SetActive(visible);
        LevelLabel.gameObject.SetActive(visible);
        // The power labels appear only with a power level above 0, matching RefreshPowerLevel.
        PowerLabel.gameObject.SetActive(visible && _powerLevel > 0);
        PowerLabelShadow.gameObject.SetActive(visible && _powerLevel > 0);
    }

    private void SetGrade(int grade)
    {
        // Old stars are removed first so a regrade never adds to them; grade 3 places stars at x
        // 0, 15 and 30.
        Utility.DestroyChildAll(StarsRoot.gameObject);
        for (var i = 0; i < grade; ++i)
        {
            var obj = NGUITools.AddChild(StarsRoot.gameObject, StarImageTemplate.gameObject);
            Utility.SetLocalPositionX(obj.transform, i * 15);
            obj.SetActive(true);
        }
    }

    private void RefreshLevel()
    {
        LevelLabel.text = string.Format("{0}", _level);
    }

    private void RefreshPowerLevel()
    {
        // Power 5 shows +5, while 0 shows nothing and hides both labels; an empty slot with id 0
        // hides them too.
        var text = _powerLevel > 0 ? string.Format("+{0}", _powerLevel) : string.Empty;
        PowerLabel.text = text;
        PowerLabelShadow.text = text;
        var visible = _characterId != 0 && _powerLevel > 0;
        PowerLabel.gameObject.SetActive(visible);
        PowerLabelShadow.gameObject.SetActive(visible);
    }

    private void RefreshAlpha()
    {
        IconImage.alpha = _alpha;
        ClassImage.alpha = _alpha;
        StarsRoot.alpha = _alpha;
        LevelText.alpha = _alpha;
        LevelLabel.alpha = _alpha;
        PowerLabel.alpha = _alpha;
        PowerLabelShadow.alpha = _alpha;
    }

    protected void OnDestroy()
    {
        _characterId = 0;
    }

    protected void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (LongPressed != null && UICamera.currentTouch != null)
            {
                // Started by name so that StopCoroutine on release can cancel it; a release within
                // 0.5 seconds means there is no long press. The touch is passed in so the
                // coroutine can check where it stays.
                StartCoroutine("ProcessLongPress", UICamera.currentTouch);
            }
        }
        else
        {
            StopCoroutine("ProcessLongPress");
        }
    }

    protected void OnClick()
    {
        if (Clicked != null)
        {
            Clicked(this);
        }
    }

    protected IEnumerator ProcessLongPress(object param)
    {
        var currentTouch = (UICamera.MouseOrTouch)param;
        var startTime = RealTime.time;
        // Timed with NGUI's RealTime rather than game time.
        while (RealTime.time - startTime < 0.5f)
        {
            yield return null;
        }

        // The long press counts only if the touch is still over this slot and has moved less than
        // 30 pixels in total.
        if (currentTouch.current == gameObject)
        {
            if (currentTouch.totalDelta.magnitude < 30 && LongPressed != null)
            {
                LongPressed(this);
            }
            // Clearing the touch's pressed object keeps the later release from reaching this slot
            // as a click, even when the touch moved too far to fire.
            currentTouch.pressed = null;
        }
    }

    public void BindClickToDetailDialog(bool bind = true)
    {
        // Passing false removes any click handler, including one set by another Bind method.
        Clicked = bind ? OnDetailDialog : null;
    }

    // signalFullInfo: an inventory item shows its full item page (level, exp, lock) rather than the bare character.
    public void BindLongPressToDetailDialog(bool signalFullInfo = true)
    {
        _showFullInfo = signalFullInfo;
        LongPressed = OnDetailDialog;
    }

    public void BindClickToHallOfFameDetailDialog(bool bind = true)
    {
        Clicked = bind ? OnHallOfFameDetailDialog : null;
    }

    private void OnDetailDialog(CharacterSlot sender)
    {
        ShowDetailDialog();
    }

    private void OnHallOfFameDetailDialog(CharacterSlot sender)
    {
        var dialog = ShowDetailDialogRoot();
        if (dialog != null)
        {
            dialog.SetHallOfFame(_characterId, _level, _powerLevel, Transcendence, AwakeningData);
        }
    }

    public void ShowDetailDialog()
    {
        var dialog = ShowDetailDialogRoot();
        if (dialog == null)
        {
            return;
        }

        // The full item page needs an inventory id, G.Uc present, the item found there and
        // _showFullInfo; otherwise the slot's own values are shown.
        var item = InventoryItemId != 0 && G.Uc != null ? G.Uc.GetItem(InventoryItemId) : null;
        if (item != null && _showFullInfo)
        {
            dialog.SetItem(item, InventoryItemId);
        }
        else
        {
            dialog.SetCharacter(_characterId, _level, Exp, _powerLevel, Transcendence, AwakeningData);
        }
    }

    private CharacterDetailDialog ShowDetailDialogRoot()
    {
        // An empty slot opens no dialog; callers get null and do nothing.
        if (_characterId == 0)
        {
            return null;
        }
        var handle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        return handle != null ? (CharacterDetailDialog)handle.Dialog : null;
    }
}
