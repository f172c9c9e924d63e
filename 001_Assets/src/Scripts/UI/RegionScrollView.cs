/*
 * Fills a virtual scroll list with one slot per stage of a region, plus one reward slot when the
 * region has clear rewards. Show records the region, the slot limit and the click callback. The
 * scroll view then calls OnShowItem to build each visible slot from those fields, and OnHideItem
 * to destroy it, so a slot object exists only while it is shown.
 */
using System.Linq;
using UnityEngine;

public class RegionScrollView : MonoBehaviour
{
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    public GameObject RegionRewardSlotTemplate;
    
    private GameCommon.Data.Region _region;
    private float _maxRewardSlots;
    private System.Action<int> _onStageButtonClick;

    protected void Awake()
    {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
    }
    
    public void Show(GameCommon.Data.Region region, float maxRewardSlots, System.Action<int> onStageButtonClick = null, int? scrollTarget = null)
    {
        Slots.Clear();

        if (region == null)
            return;

        bool hasClearReward = region.GetClearRewards().Any();
        if (hasClearReward)
            Slots.AddItem(128, 120);

        for (int i = 0; i < region.Stages.Length; i++)
        {
            // A stage slot's id is its array index, which OnShowItem uses to look up
            // _region.Stages; every item is added with the same 120 value.
            Slots.AddItem(i, 120);
        }

        if (scrollTarget.HasValue)
            Slots.SetViewPositionToItem(scrollTarget.Value);

        _region = region;
        _maxRewardSlots = maxRewardSlots;
        _onStageButtonClick = onStageButtonClick;
    }

    private GameObject OnShowItem(int id)
    {
        bool hasClearReward = _region.GetClearRewards().Any();
        GameObject go;

        // Checking hasClearReward as well means id 128 is read as a stage index when the region
        // has no clear rewards.
        if (hasClearReward && id == 128)
        {
            go = NGUITools.AddChild(Slots.gameObject, RegionRewardSlotTemplate);
            go.GetComponent<RegionRewardSlotTemplate>().ConstructSlot(_region, _maxRewardSlots);
        }
        else
        {
            go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
            GameCommon.Data.Stage stage = _region.Stages[id];
            go.GetComponent<StageSlotTemplate>().ConstructSlot(stage, _maxRewardSlots, _onStageButtonClick);
        }
        
        go.SetActive(true);
        
        // Each drag forwarder inside the new slot gets the scroll view as its target, so drags
        // that start on a slot reach the list.
        foreach (var forwarder in go.GetComponentsInChildren<UIDragForwarder>())
            forwarder.Target = Slots;

        return go;
    }

    private void OnHideItem(int id, GameObject go)
    {
        DestroyObject(go);
    }

    public void Clear()
    {
        Slots.Clear();
    }
}
