/*
 * Two dialogs explain harmonic leader skills. HarmonicLeaderSkillDescDialog shows one of three
 * description panels, picked by the leader skill type. HarmonicLeaderSkillMatchFailureDialog shows
 * the matching panel, turns on an exception icon for each required slot number, and then blinks
 * those icons by rewriting their alpha on every Update. Both dialogs get their settings from an
 * Argument object cast from the OnShow parameter. Each first hides all three panels, so only the
 * chosen one stays visible, and a type outside the three handled cases leaves every panel hidden.
 */
using System;
using System.Linq;
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using TemplateTable;

public class HarmonicLeaderSkillDescDialog : UiDialog
{
    /// <summary>
    /// OnShow casts its parameter to this type, so callers must pass an instance of it.
    /// </summary>
    public class Argument
    {
        public LeaderSkillType LeaderSkillType;
        public bool IsCutScene;
    }

    public GameObject ClassHarmonyDesc;
    public GameObject ElementHarmonyDesc;
    public GameObject SkillHarmonyDesc;

    public override void OnShow(object param)
    {
        var args = (Argument)param;
        
        // The layer is applied to the dialog and all of its children. Cut-scene dialogs go on the
        // CutSceneUI layer and all others on the NGUI layer.
        if (args.IsCutScene) {
            CommonUtil.SetLayerInChildren(gameObject, LayerMask.NameToLayer("CutSceneUI"));
        } else {
            CommonUtil.SetLayerInChildren(gameObject, LayerMask.NameToLayer("NGUI"));
        }

        // Every panel is switched off first, so a panel left on by an earlier showing does not
        // stay visible next to the newly chosen one.
        ClassHarmonyDesc.SetActive(false);
        ElementHarmonyDesc.SetActive(false);
        SkillHarmonyDesc.SetActive(false);
        switch (args.LeaderSkillType)
        {
            case LeaderSkillType.PowerCharacterTypeA:
                ClassHarmonyDesc.SetActive(true);
                break;

            case LeaderSkillType.PowerCharacterTypeC:
                ElementHarmonyDesc.SetActive(true);
                break;

            case LeaderSkillType.PowerCharacterTypeB:
                SkillHarmonyDesc.SetActive(true);
                break;
        }
    }
}

public class HarmonicLeaderSkillMatchFailureDialog : UiDialog 
{
    public class Argument
    {
        public LeaderSkillType LeaderSkillType;
        /// <summary>
        /// These are slot numbers to mark. Type A uses 1 to 5 and types B and C use 1 to 4, and any
        /// other number is ignored. The array must be non-null whenever one of the three handled
        /// types is shown, because Contains is called on it.
        /// </summary>
        public int[] Requirements;
    }

    public HarmonicLeaderSkillMatchFailureDialogAccessor Accessor;

    public override void OnShow(object param)
    {
        var args = (Argument)param;

        Accessor.ClassHarmony.SetActive(false);
        Accessor.ElementHarmony.SetActive(false);
        Accessor.SkillHarmony.SetActive(false);
        switch (args.LeaderSkillType)
        {
            case LeaderSkillType.PowerCharacterTypeA:
                Accessor.ClassHarmony.SetActive(true);

                // Every icon is set explicitly, on or off, so the icon states from an earlier
                // showing are cleared. For example, Requirements {2, 5} shows icons 2 and 5 and
                // hides 1, 3 and 4.
                Accessor.ClassHarmony_Icon1_Exception.gameObject.SetActive(args.Requirements.Contains(1));
                Accessor.ClassHarmony_Icon2_Exception.gameObject.SetActive(args.Requirements.Contains(2));
                Accessor.ClassHarmony_Icon3_Exception.gameObject.SetActive(args.Requirements.Contains(3));
                Accessor.ClassHarmony_Icon4_Exception.gameObject.SetActive(args.Requirements.Contains(4));
                Accessor.ClassHarmony_Icon5_Exception.gameObject.SetActive(args.Requirements.Contains(5));
                break;

            case LeaderSkillType.PowerCharacterTypeB:
                Accessor.SkillHarmony.SetActive(true);
                Accessor.SkillHarmony_Icon1_Exception.gameObject.SetActive(args.Requirements.Contains(1));
                Accessor.SkillHarmony_Icon2_Exception.gameObject.SetActive(args.Requirements.Contains(2));
                Accessor.SkillHarmony_Icon3_Exception.gameObject.SetActive(args.Requirements.Contains(3));
                Accessor.SkillHarmony_Icon4_Exception.gameObject.SetActive(args.Requirements.Contains(4));
                break;

            case LeaderSkillType.PowerCharacterTypeC:
                Accessor.ElementHarmony.SetActive(true);
                Accessor.ElementHarmony_Icon1_Exception.gameObject.SetActive(args.Requirements.Contains(1));
                Accessor.ElementHarmony_Icon2_Exception.gameObject.SetActive(args.Requirements.Contains(2));
                Accessor.ElementHarmony_Icon3_Exception.gameObject.SetActive(args.Requirements.Contains(3));
                Accessor.ElementHarmony_Icon4_Exception.gameObject.SetActive(args.Requirements.Contains(4));
                break;
        }
    }

    public void OnButtonOkClick()
    {
        Hide(true);
    }

    public void OnCancelButtonClick()
    {
        Hide();
    }

    public void UpdateItemAlpha()
    {
        // PingPong swings between 0 and 1.7, is scaled by 1.4, capped at 1.5 and lowered by 0.2,
        // so alpha runs from -0.2 to 1.3 with a flat stretch at the top. For example, at time 0.5
        // the value is 0.7 - 0.2 = 0.5, and at 1.7 it is min(2.38, 1.5) - 0.2 = 1.3.
        float alpha = Mathf.Min(Mathf.PingPong(RealTime.time, 1.7f) * 1.4f, 1.5f) - 0.2f;

        // Only the icons of panels whose own active flag is set get the new alpha.
        if (Accessor.ClassHarmony.activeSelf) {
            Accessor.ClassHarmony_Icon1_Exception.alpha = alpha;
            Accessor.ClassHarmony_Icon2_Exception.alpha = alpha;
            Accessor.ClassHarmony_Icon3_Exception.alpha = alpha;
            Accessor.ClassHarmony_Icon4_Exception.alpha = alpha;
            Accessor.ClassHarmony_Icon5_Exception.alpha = alpha;
        }

        if (Accessor.SkillHarmony.activeSelf) {
            Accessor.SkillHarmony_Icon1_Exception.alpha = alpha;
            Accessor.SkillHarmony_Icon2_Exception.alpha = alpha;
            Accessor.SkillHarmony_Icon3_Exception.alpha = alpha;
            Accessor.SkillHarmony_Icon4_Exception.alpha = alpha;
        }

        if (Accessor.ElementHarmony.activeSelf) {
            Accessor.ElementHarmony_Icon1_Exception.alpha = alpha;
            Accessor.ElementHarmony_Icon2_Exception.alpha = alpha;
            Accessor.ElementHarmony_Icon3_Exception.alpha = alpha;
            Accessor.ElementHarmony_Icon4_Exception.alpha = alpha;
        }
    }

    /// <summary>
    /// Recomputes the blink every time Update runs, so the icons animate for as long as the dialog
    /// is updating.
    /// </summary>
    protected void Update()
    {
        UpdateItemAlpha();
    }
}
