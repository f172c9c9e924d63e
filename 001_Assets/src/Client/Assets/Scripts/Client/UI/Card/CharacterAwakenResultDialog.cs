/*
 * Shows the outcome of a character awakening: the character's name, stars and portrait, the newly
 * acquired awakening, and a row of awakening slots. OnShow fills the view from the Argument passed
 * in. It builds one slot per allowed slot count and keeps each in _slotMap under its 1-based slot
 * id, then starts ProcessAwakenEffect. The receiving slot first shows its previous awakening, and
 * the coroutine swaps in the new one after the effect. Only then does it reveal the close button,
 * which also gates the back key.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class CharacterAwakenResultDialog : UiDialog
{
    public CharacterAwakenResultDialogAccessor Accessor;
    public UiEffectCamera EffectCamera;
    public CharacterUpgradeEffect Awakenffect;

    /// <summary>
    /// Filled on first read of the CharacterPortrait property and reused afterwards.
    /// </summary>
    private CharacterPortrait _characterPortrait;

    /// <summary>
    /// Rebuilt on every OnShow; ProcessAwakenEffect reads it to find the slot receiving the
    /// awakening.
    /// </summary>
    private Dictionary<int, GameObject> _slotMap;

    private Argument _arg;

    public CharacterPortrait CharacterPortrait
    {
        get
        {
            return _characterPortrait ?? (_characterPortrait = Accessor.Character_Portrait.GetComponent<CharacterPortrait>());
        }
    }

    public override void OnShow(object param)
    {
        // param must be an Argument, otherwise this cast throws.
        _arg = (Argument)param;

        var itemModel = G.Uc.GetItem(_arg.ItemId);

        // If the item or the acquired awakening is missing, OnShow returns before hiding the close
        // button or starting the effect.
        if (itemModel is null)
        {
            return;
        }

        var awaken = Awakening.Table.TryGet(_arg.AcquiredAwakeningId);
        
        if (awaken is null)
        {
            return;
        }

        // Stays hidden until ProcessAwakenEffect finishes, and while hidden OnBackButtonClick
        // ignores the back key.
        Accessor.CloseButton.gameObject.SetActive(false);
        
        Accessor.Character_NameLabel.text = itemModel.GetDescriptor().Name;
        UiUtility.SetStarGradeInfoCenter(Accessor.Character_StarsRoot, Accessor.Character_StarImageTemplate.gameObject, itemModel.GetDescriptor().Grade, 42f);
        
        CharacterPortrait.SetCharacterAsync(itemModel.CharacterId, portrait =>
        {
            portrait.PlayAnimation("Idle");
            // The shadow spans 80% of the portrait's bounds width, so a 300-wide spine gives a
            // 240-wide shadow.
            Accessor.Character_Shadow.width = (int) (portrait.Spine.GetBounds().size.x * 0.8);
        });

        Accessor.AcquiredAwakening_Icon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awaken.Id);
        Accessor.AcquiredAwakening_Icon.alpha = 1.0f;

        Accessor.AcquiredAwakening_NameLabel.text = awaken.Name;
        Accessor.AcquiredAwakening_DescriptionLabel.text = awaken.GetEffectString(true);
        Accessor.AcquiredAwakening_GradeLabel.text = awaken.Grade.ToColoredLocaleString();
        Accessor.AcquiredAwakening_Glow.gameObject.SetActive(true);
        
        Utility.DestroyChildAll(Accessor.Slots);
        
        _slotMap = new Dictionary<int, GameObject>();

        for (var i = 0; i < GameRule.Data.CharacterAwakeningSlotMaxCount; ++i)
        {
            var slotId = i + 1;
            
            // The receiving slot shows what it held before, so the new awakening can be swapped in
            // after the effect.
            var awakenId = slotId == _arg.SlotId ? _arg.LastAwakeningId : itemModel.GetAwakeningId(slotId);
            var awakening = Awakening.Table.TryGet(awakenId);
            
            var slot = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
            
            slot.SetActive(true);
            
            _slotMap.Add(slotId, slot);
            
            // Slots run left to right 115 units apart: slot 1 at x 60, slot 2 at 175, slot 3 at
            // 290.
            slot.transform.localPosition = new Vector3(60.0f + 115.0f * i, -142.0f, 0.0f); 

            var accessor = slot.GetComponent<CharacterAwakeningSkillSlotAccessor>();
            
            if (awakening is not null)
            {
                accessor.Icon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awakening.Id);
                accessor.GradeFrame.gameObject.SetActive(true);
                accessor.GradeLabel.text = awakening.Grade.ToColoredLocaleString();
                accessor.Description.text = awakening.GetEffectString(false);
                accessor.ValueLabel.text = awakening.GetEffectValueString();
            }
            else
            {
                accessor.Icon.spriteName = "AwakeningSkill_Icon_0";
                accessor.GradeFrame.gameObject.SetActive(false);
                accessor.GradeLabel.text = string.Empty;
                accessor.Description.text = string.Empty;
                accessor.ValueLabel.text = string.Empty;
                
                // Empty slots are dimmed to half alpha, except the receiving slot, which is about
                // to be filled.
                if (slotId != _arg.SlotId)
                {
                    Utility.SetChildWidgetContentAlpha(slot, 0.5f);
                }
            }
        }
        
        StartCoroutine(ProcessAwakenEffect());
    }

    public override void OnBackButtonClick()
    {
        if(Accessor.CloseButton.gameObject.activeSelf)
            base.OnBackButtonClick();
    }
    
    private IEnumerator ProcessAwakenEffect()
    {
        // _arg.SlotId must lie between 1 and the slot max count, or this dictionary lookup throws.
        var slotAccessor = _slotMap[_arg.SlotId].GetComponent<CharacterAwakeningSkillSlotAccessor>();

        yield return new WaitForSeconds(1.0f);
        
        AudioController.Play("Awaken");

        var targetObject = slotAccessor.gameObject;

        // The slot is updated only after the effect coroutine completes.
        yield return StartCoroutine(Awakenffect.ProcessShowEffects(targetObject, new[] { Accessor.AcquiredAwakening_Icon.gameObject }, null, Accessor.AcquiredAwakening_Effect, false));

        var awakening = Awakening.Table.TryGet(_arg.AcquiredAwakeningId);

        if (awakening is not null)
        {
            slotAccessor.Icon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awakening.Id);
            slotAccessor.GradeFrame.gameObject.SetActive(true);
            slotAccessor.GradeLabel.text = awakening.Grade.ToColoredLocaleString();
            slotAccessor.Description.text = awakening.GetEffectString(false);
            slotAccessor.ValueLabel.text = awakening.GetEffectValueString();
        }
        
        // End state: glow off, acquired icon at half alpha, and the close button shown so the
        // dialog can be dismissed.
        Accessor.AcquiredAwakening_Glow.gameObject.SetActive(false);
        Accessor.AcquiredAwakening_Icon.alpha = 0.5f;
        Accessor.CloseButton.gameObject.SetActive(true);
    }

    public override void OnHide()
    {
        G.UiNoticeManager.ShowNotice();
        Awakenffect.DestroyEffects();
    }
    
    /// <summary>
    /// SlotId is 1-based, matching the slot ids OnShow builds.
    /// </summary>
    public class Argument
    {
        public int ItemId;
        public List<int> MaterialItemIds;
        public int AcquiredAwakeningId;
        public int SlotId;
        public int LastAwakeningId;
    }
}
