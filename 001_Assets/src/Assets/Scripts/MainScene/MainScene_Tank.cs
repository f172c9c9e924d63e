/*
 * Builds one tab button per tank row, ordered by id, and keeps each button's lock state, selected
 * look and notice badge in step with the tank table and the user's data. OnPageLoad creates the
 * buttons and selects the initial tank. OnPageShow rereads ownership and level for the badges and
 * refreshes the tank page. Every styling change goes through SetTabButtonLayout, which needs the
 * id to be a key in both Tank.Table and the button dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon.Data;
using Core.Utility;

public class MainScene_Tank : PageItem
{
    /// <summary>
    /// Keyed by tank id and filled only by InitTabButtons, so every key is an id taken from
    /// Tank.Table.
    /// </summary>
    private readonly Dictionary<int, TankTabButtonTemplateAccessor> _tabButtons = new Dictionary<int, TankTabButtonTemplateAccessor>();
    private const float TabButtonHeight = 68f;

    public MainSceneTankAccessor Accessor;
    private int _selectedTankId = 0;

    public override string Title { get { return Nls.Str("전차"); } }
    
    public override void OnPageLoad()
    {
        InitTabButtons();
        // Set before SelectTab so that the previous id it restyles is already a created button
        // rather than the field's starting 0.
        _selectedTankId = GameRule.Data.TankInitial;
        SelectTab(GameRule.Data.TankInitial);
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        RefreshTabButtons();
        Accessor.TankPage.Refresh();
    }

    public override void OnPageShowDone()
    {

    }

    public override void OnPageHide(bool onDestroy)
    {

    }

    public void RefreshTabButtons()
    {
        foreach (var kv in _tabButtons)
        {
            var tabButton = kv.Value;
            var tank = Tank.Table[kv.Key];
            var contains = G.Uc.Tanks.ContainsKey(tank.Id);
            var fit = G.Uc.User.Level >= tank.FreeRequiredUserLevel;
            SetTabButtonLayout(tank.Id);

            // The badge shows only for a tank that the user does not own, whose free level the
            // user has reached, and which is enabled; each button's layout is also reapplied in
            // this loop.
            tabButton.Notice.gameObject.SetActive(!contains && fit && tank.Enable);
        }
    }
	
    private void InitTabButtons()
    {
        // Earlier buttons are destroyed and the map is cleared, so calling this twice neither
        // duplicates tabs nor adds keys twice.
        foreach (var kv in _tabButtons)
        {
            DestroyObject(kv.Value.gameObject);
        }
        _tabButtons.Clear();
        List<Tank> tanks = Tank.Table.Values.ToList();
        tanks.Sort((x, y) =>
        {
            return x.Id.CompareTo(y.Id);
        });

        for (int i = 0; i < tanks.Count; ++i)
        {
            var tank = tanks[i];
            GameObject go = NGUITools.AddChild(Accessor.TabButtons, Accessor.TabButtonTemplate.gameObject);
            TankTabButtonTemplateAccessor tabButtonTemplateAccessor = go.GetComponent<TankTabButtonTemplateAccessor>();
            // Buttons stack downward 68 units per row: the third tank (i = 2) sits at y = -136.
            go.transform.SetLocalPositionXY(0.0f, i * -TabButtonHeight);
            tabButtonTemplateAccessor.BindOnClick(OnTabButtonClick, tank.Id);
            go.SetActive(true);

            _tabButtons.Add(tank.Id, tabButtonTemplateAccessor);
        }
    }

    private void OnTabButtonClick(GameObject go)
    {
        // The bound parameter is the tank id given to BindOnClick; a disabled tank shows a message
        // instead of being selected.
        var tabId = go.GetBoundParameter<int>();
        Tank tank = Tank.Table[tabId];
        if (tank.Enable)
            SelectTab(tabId);
        else
        {
            UiMessageBox.ShowMessageBox(Nls.Str("잠겨 있는 전차입니다."), Nls.Str("알림"));
        }
    }

    private void SelectTab(int tankId)
    {

        int prevId = _selectedTankId;
        _selectedTankId = tankId;
        // Both the old and the new tab are restyled so that only one shows the selected sprite;
        // when the two ids match, the same tab is simply styled twice.
        SetTabButtonLayout(prevId);
        SetTabButtonLayout(_selectedTankId);
        
        Accessor.TankPage.Init(tankId);
    }

    private void SetTabButtonLayout(int tankId)
    {
        var tank = Tank.Table[tankId];
        var tabButton = _tabButtons[tankId];     
        tabButton.NameLabel.text = string.Format("{0}", Tank.Table[tankId].Name);

        if (tank.Enable)
        {
            tabButton.LockIcon.gameObject.SetActive(false);
            tabButton.gameObject.SetTabButtonEnable(true);
            tabButton.LockIcon.gameObject.SetActive(false);
        }
        else
        {
            tabButton.LockIcon.gameObject.SetActive(true);
            tabButton.NameLabel.text = "  " + Nls.Str("준비중");
            tabButton.gameObject.SetTabButtonEnable(false);
            tabButton.LockIcon.gameObject.SetActive(true);
            tabButton.LockIcon.color = Color.white;
        }

        // The selected tab uses the wider 194 background and moves its label to -169; every other
        // tab uses 182 and -164.
        if (tankId == _selectedTankId)
        {
            tabButton.GetComponent<UIButton>().normalSprite = "Tab_Main_Type_01_Select";
            tabButton.NameLabel.color = Color.white;
            tabButton.Background.spriteName = "Tab_Main_Type_01_Select";
            tabButton.Background.width = 194;
            tabButton.NameLabel.transform.SetLocalPositionX(-169);
        }
        else
        {    
            tabButton.GetComponent<UIButton>().normalSprite = "Tab_Main_Type_01_Normal";
            tabButton.Background.spriteName = "Tab_Main_Type_01_Normal";
            tabButton.Background.width = 182;
            tabButton.NameLabel.transform.SetLocalPositionX(-164);
        }
    }

}
