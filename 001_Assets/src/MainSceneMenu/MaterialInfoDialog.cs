/*
 * A modal dialog that shows a character's standee and one slot for each way that character can be
 * obtained. Show first looks the id up in the character table. For an unknown id it shows a
 * warning and returns null without opening the dialog. Otherwise it passes the id in an Argument
 * to OnShow, which draws the standee and calls UpdateSlot. UpdateSlot appends slots in a fixed
 * order: gacha and shop routes, evolution, stages, then horde and endless. OnHide removes them
 * again.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using TemplateTable;
using UnityEngine;


public class MaterialInfoDialog : UiDialog
{
    /// <summary>
    /// Carries the character id from Show to OnShow as the untyped show parameter.
    /// </summary>
    public class Argument
    {
        public int CharacterId;
    }
    public class AcquisitionInfoSlotItem
    {
        public AcquisitionRoute AcquisitionRoute;
        public object Param;
        public bool Disable = false;
    }
    public PrefabInstance CharacterStandee;
    public UIScrollView ScrollView;
    public UIGrid Grid;
    public GameObject SlotTemplate;
    public UILabel NothingLabel;

    public static UiDialogHandle Show(int characterId)
    {
        var data = Character.Table.TryGet(characterId);
        if (data == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("해당 캐릭터를 찾을 수 없습니다."), Nls.Str("경고"), null);
            return null;
        }

        var arg = new Argument 
        {
            CharacterId = characterId,
        };

        return G.UiManager.ShowModalRoot<MaterialInfoDialog>(arg, UiManager.ShowModalOption.BlackCurtain);
    }

    public override void OnShow(object param)
    {
        // A parameter of any other type makes this cast throw.
        var arg = (Argument)param; 


        var character = CharacterStandee.GetInstance().GetComponent<CharacterStandeeTemplate>();

        character.gameObject.SetActive(true);
        character.SetCharacterSimple(arg.CharacterId, 40);

        // Show has already checked the id with TryGet, so the plain indexer is used here.
        UpdateSlot(Character.Table[arg.CharacterId]);
    }

    public void UpdateSlot(Character cd)
    {
        if (AcquisitionInfo.IsObtainableByRubyGacha(cd))
            AddSlot(AcquisitionRoute.RubyGacha);

        if (AcquisitionInfo.IsObtainableByFameGacha(cd))
            AddSlot(AcquisitionRoute.FameGacha);

        if (AcquisitionInfo.IsObtainableByJackpot(cd))
            AddSlot(AcquisitionRoute.Jackpot);

        if (AcquisitionInfo.IsObtainableByMedal(cd))
            AddSlot(AcquisitionRoute.Medal);

        if (AcquisitionInfo.IsObtainableByPremium(cd))
            AddSlot(AcquisitionRoute.Premium);

        // Evolution passes the character itself as the slot parameter and is never disabled.
        if (AcquisitionInfo.IsObtainableByEvolution(cd))
            AddSlot(AcquisitionRoute.Evolution, cd, false);

        foreach (var s in AcquisitionInfo.GetObtainableStages(cd))
        {
            var regionContext = FestivalManager.Instance.RegionOpenContext;
            var regionId = s.ParentRegion.Id;

            if (s.Type == RegionType.Event)
            {
                AddSlot(AcquisitionRoute.Event, s);
            }
            else if (s.Type == RegionType.Adventure)
            {
                AddSlot(AcquisitionRoute.Adventure, s);
            }
            else if (s.Type == RegionType.Festival)
            {
                // Festival stages use the adventure route and are disabled when their parent
                // region isn't open for G.Uc.
                AddSlot(AcquisitionRoute.Adventure, s, !regionContext.IsRegionOpen(G.Uc, regionId));
            }
            else if (s.Type == RegionType.Superior)
            {
                // Superior stages are always shown disabled, and other unlisted stage types fall
                // back to the adventure route.
                AddSlot(AcquisitionRoute.Superior, s, true);
            }
            else
            {
                AddSlot(AcquisitionRoute.Adventure, s);
            }
        }

        if (AcquisitionInfo.IsObtainableByHordeWeekly(cd))
        {
            // Horde and endless slots carry no parameter; both endless slots share the same rule
            // check.
            var disable = !GameRule.Data.CanUserPlayHorde(G.Uc.User);
            AddSlot(AcquisitionRoute.HordeWeekly, null, disable);
        }

        if (AcquisitionInfo.IsObtainableByEndlessWeekly(cd))
        {
            var disable = !GameRule.Data.CanUserPlayEndless(G.Uc.User);
            AddSlot(AcquisitionRoute.EndlessWeekly, null, disable);
        }

        if (AcquisitionInfo.IsObtainableByEndlessDaily(cd))
        {
            var disable = !GameRule.Data.CanUserPlayEndless(G.Uc.User);
            AddSlot(AcquisitionRoute.EndlessDaily, null, disable);
        }

        // The empty-state label is shown only when no slot was added to the grid.
        NothingLabel.gameObject.SetActive(Grid.GetChildList().Count == 0);

        Grid.Reposition();
        ScrollView.ResetPosition();
    }

    /// <summary>
    /// The template copy is activated and then configured by its AcquisitionInfoSlotTemplate; its
    /// position comes from the grid's later Reposition.
    /// </summary>
    void AddSlot(AcquisitionRoute route, object param = null, bool disable = false)
    {
        var slot = NGUITools.AddChild(Grid.gameObject, SlotTemplate);

        slot.SetActive(true);
        var accr = slot.GetComponent<AcquisitionInfoSlotTemplate>();
        accr.ConstructSlot(route, param, disable);
    }

    public override void OnHide()
    {
        // UpdateSlot only appends, so without this clear a second show would repeat the previous
        // character's slots.
        Grid.gameObject.DestroyChildAll();
        Grid.Reposition();
    }

    public void OnButtonCloseClick()
    {
        Hide(null);
    }
}
