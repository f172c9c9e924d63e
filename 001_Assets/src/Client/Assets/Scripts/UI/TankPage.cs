/*
 * Shows the page for one tank. Init looks up the static tank data and the player's owned copy,
 * which is null when the tank is not owned. SetPage then sets up the buy or raise button, and
 * SetInfoPanel rebuilds the per-stat feature items. The click handlers check the player's level
 * and medals, open a TankConfirmDialog, and, once the player confirms, start a coroutine. That
 * coroutine sends the buy or raise request, or, when G.Comm is null, edits the local user data
 * directly, and then calls Init again to redraw. The portrait loads on the active scene object and
 * is darkened for tanks the player does not own.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using UnityEngine;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

public class TankPage : MonoBehaviour
{
    public TankPageAccessor Accessor;
	public MainScene_Tank Scene;

	private GameCommon.Data.Tank _tank;
    private UserTank _userTank;
    private readonly List<TankFeatureItemTemplateAccessor> _tankFeatureItems = new List<TankFeatureItemTemplateAccessor>();

    public void Init(int tankId)
    {
        _tank = GameCommon.Data.Tank.Table[tankId];
        // A null value means the tank is not owned; SetPage, SetInfoPanel, the portrait tint and
        // both click handlers branch on it.
        _userTank = G.Uc.Tanks.ContainsKey(tankId) ? G.Uc.Tanks[tankId] : null;
        SetPage();
        SetInfoPanel();
    }

    private void SetPage()
    {
        var isHaving = _userTank != null;
        var level = isHaving ? _userTank.Level : (short)0;
        // The level is used as an index into StatTables, so the tank is at max on the last index;
        // for example, 5 tables make level 4 the max.
        var isMax = level >= _tank.StatTables.Length - 1;
        var isPossibleUserLevelFree = G.Uc.User.Level >= _tank.FreeRequiredUserLevel;
        // The !isMax test comes before RaiseRequiredUserLevel is indexed by the current level.
        var isPossibleUserLevelRaise = isHaving && !isMax && G.Uc.User.Level >= _tank.RaiseRequiredUserLevel[_userTank.Level];

        Accessor.Tag_UseLabel.gameObject.SetActive(!isHaving);
        Accessor.Tag_LevelLabel.gameObject.SetActive(isHaving);
        Accessor.Tag_Description.gameObject.SetActive(isHaving);
        Accessor.LockIcon.gameObject.SetActive(!isHaving);
        // The portrait coroutine runs on G.ActiveSceneObject, not on this component.
        G.ActiveSceneObject.StartCoroutine(ProcessLoadPortrait(_tank.Id));

        if (isHaving)
        {
            Accessor.Tag_LevelLabel.text = $"{level}";
            Accessor.InfoPanel_Button_ButtonLabel.text = Nls.Str("강화");
            Accessor.InfoPanel_Button.normalSprite = "Btn_Main_Type11";
            Accessor.InfoPanel_Button_Background.spriteName = "Btn_Main_Type11";
            // The lock overlay shows whenever raising is not possible, either because the tank is
            // at max or because the player's level is too low.
            Accessor.InfoPanel_Button_Lock.gameObject.SetActive(!isPossibleUserLevelRaise);
            Accessor.DescriptionLabel.text = string.Empty;
            if (isPossibleUserLevelRaise)
            {
                Accessor.InfoPanel_Button_PriceIcon.spriteName = "RewardItem_Medal";
                // The "###,###" format groups thousands; for example, 12000 becomes "12,000".
                Accessor.InfoPanel_Button_PriceLabel.text = isMax ? "Max" : $"{_tank.RaisePrice[level]:###,###}";
                Utility.BindOnClick(Accessor.InfoPanel_Button, OnRaiseButtonClick);
            }
            else
            {
                Accessor.InfoPanel_Button_PriceIcon.spriteName = "Icon_Lock";
                // At max the label reads "Max"; otherwise it shows the user level required for the
                // next raise.
                var str = isMax ? "Max" : Nls.Format("유저레벨 {0} 이상 필요", _tank.RaiseRequiredUserLevel[_userTank.Level]);
                Accessor.InfoPanel_Button_PriceLabel.text = str;
                // null is passed instead of a handler, so the raise click is not bound in this
                // state.
                Utility.BindOnClick(Accessor.InfoPanel_Button, null);
            }
        }
        else
        {
            Accessor.InfoPanel_Button_ButtonLabel.text = Nls.Str("구입");
            Accessor.InfoPanel_Button.normalSprite = "Btn_Main_Type01";
            Accessor.InfoPanel_Button_Background.spriteName = "Btn_Main_Type01";
            Accessor.InfoPanel_Button_Lock.gameObject.SetActive(false);
            var descriptionString = isPossibleUserLevelFree
                ? Nls.Format("유저레벨 {0}을 달성하여 무료로 지급됩니다.", _tank.FreeRequiredUserLevel)
                : Nls.Format("유저레벨 {0}달성시 무료로 지급됩니다.", _tank.FreeRequiredUserLevel);
            // When the player's level reaches FreeRequiredUserLevel, the tank is shown as free;
            // otherwise its medal price is shown.
            var priceString = isPossibleUserLevelFree ? Nls.Str("무료") : $"{_tank.Price:###,###}";
            Accessor.DescriptionLabel.text = descriptionString;
            Accessor.InfoPanel_Button_PriceIcon.spriteName = "RewardItem_Medal";
            Accessor.InfoPanel_Button_PriceLabel.text = priceString;
            Utility.BindOnClick(Accessor.InfoPanel_Button, OnBuyButtonClick);
        }
    }

    private void SetInfoPanel()
    {
        // Items from the previous call are destroyed and the list is cleared, so Refresh and
        // repeated Init calls do not stack duplicates.
        foreach (var tankFeatureItem in _tankFeatureItems)
        {
            DestroyObject(tankFeatureItem.gameObject);
        }
        _tankFeatureItems.Clear();
        Accessor.InfoPanel_Name_Label.text = _tank.Name;
        Accessor.InfoPanel_Description_MainLabel.text = _tank.MainDescription;
        Accessor.InfoPanel_Description_SubLabel.text = _tank.SubDescription;
        var isHaving = _userTank != null;
        var level = isHaving ? _userTank.Level : 0;
        // Unlike in SetPage, isMax also requires ownership here.
        var isMax = isHaving && level >= _tank.StatTables.Length - 1;
        Accessor.InfoPanel_Feature_CurrentLevel_Label.text = Nls.Format("현재 강화 레벨 {0}", level);
        Accessor.InfoPanel_Feature_NextLevel_Label.text = isMax ? "Max" : Nls.Format("다음 강화 레벨 {0}", level + 1);
        // The set of stats shown comes from the level 0 table; entries with negative values are
        // skipped.
        var tankStatValues = _tank.StatTables[0].Where(p => p.Value >= 0f).ToArray();
        var i = 0;
        foreach (var tankStatValue in tankStatValues)
        {
            var go = NGUITools.AddChild(Accessor.InfoPanel_Feature_TankFeatureItems, Accessor.InfoPanel_Feature_TankFeatureItemTemplate.gameObject);
            var tankFeatureItem = go.GetComponent<TankFeatureItemTemplateAccessor>();
            // The first item hides its separator lines.
            var isFirst = i == 0;
            tankFeatureItem.IconLine.gameObject.SetActive(!isFirst);
            tankFeatureItem.CurrentStatLine.gameObject.SetActive(!isFirst);
            tankFeatureItem.NextStatLine.gameObject.SetActive(!isFirst);
            tankFeatureItem.Icon.spriteName = tankStatValue.Key.GetIconSpriteName(_tank);
            tankFeatureItem.IconLabel.text = tankStatValue.Key.ToLocaleString();
            if (isHaving)
            {
                var currentValue = _tank.StatTables[_userTank.Level][tankStatValue.Key];
                tankFeatureItem.CurrentStatLabel.text = tankStatValue.Key.GetValueString(currentValue, _tank);
                // The next-level column is bounded by GameRule.Data.TankLevelMax rather than by
                // the StatTables length; at that level the current value is repeated.
                if (_userTank.Level < GameRule.Data.TankLevelMax)
                {
                    var nextValue = _tank.StatTables[_userTank.Level + 1][tankStatValue.Key];
                    tankFeatureItem.NextStatLabel.text = tankStatValue.Key.GetValueString(nextValue, _tank);
                }
                else
                {
                    tankFeatureItem.NextStatLabel.text = tankFeatureItem.CurrentStatLabel.text;
                }
            }
            else
            {
                // A tank that is not owned shows level 0 against level 1, which needs at least two
                // stat tables.
                var currentValue = _tank.StatTables[0][tankStatValue.Key];
                tankFeatureItem.CurrentStatLabel.text = tankStatValue.Key.GetValueString(currentValue, _tank);
                var nextValue = _tank.StatTables[1][tankStatValue.Key];
                tankFeatureItem.NextStatLabel.text = tankStatValue.Key.GetValueString(nextValue, _tank);
            }

            // One to three items are centred 132 apart: two sit at -66 and 66, and three at -132,
            // 0 and 132. Any other count keeps the template's X position.
            switch (tankStatValues.Length)
            {
                case 1:
                    go.transform.SetLocalPositionX(0);
                    break;
                case 2:
                    go.transform.SetLocalPositionX(-66 + (i * 132));
                    break;
                case 3:
                    go.transform.SetLocalPositionX(-132 + (i * 132));
                    break;
            }
			_tankFeatureItems.Add(tankFeatureItem);
            // The clone is activated only after its position and labels are set.
            tankFeatureItem.gameObject.SetActive(true);
            i++;
        }
    }

    public void Refresh()
    {
        SetPage();
        SetInfoPanel();
    }

    public void OnRaiseButtonClick(GameObject go)
    {
        // Clicks are ignored while any modal is open.
        if (G.UiManager.GetModalCount() > 0)
            return;

		if (_userTank == null)
        {
            UiMessageBox.ShowMessageBox("구입하지 않은 전차입니다.", "오류");
            return;
        }

        // Both the price and the level requirement are indexed by the tank's current level, which
        // is the cost of reaching the next level.
        var price = _tank.RaisePrice[_userTank.Level];
        if (G.Uc.User.Level < _tank.RaiseRequiredUserLevel[_userTank.Level])
        {
            UiMessageBox.ShowMessageBox(Nls.Str("레벨이 부족합니다."), Nls.Str("전차강화"));
            return;
        }
        if (G.Uc.User.Medal < price)
        {
            ShopTaskProcessor.ShowMedalInsufficientDialog(Nls.Str("전차강화"));
            return;
        }

        var uiDialog = G.UiManager.ShowModal<TankConfirmDialog>(
           Accessor.TankConfirmDialog, new TankConfirmDialog.Argument()
           {
               Title = Nls.Str("전차 강화"),
               Message = Nls.Format("{0}를 {1}레벨로 강화합니다. 계속하시겠습니까?", _tank.Name, _userTank.Level + 1),
               DetailMessage = Nls.Format("{0}개의 메달이 소모됩니다.", price),
               CostType = GoodsType.Medal,
               Cost = price
           },
            UiManager.ShowModalOption.BlackCurtain);
        // A null or false param means the dialog was dismissed without confirming; true starts the
        // raise on this component.
        uiDialog.Hidden = (dialog, param) => {
            if (param == null)
                return;

            var doNext = (bool)param;
            if (doNext == false)
                return;

            StartCoroutine(ProcessRaiseTank(_tank.Id));
        };
    }

    public void OnBuyButtonClick(GameObject go)
    {
        if (G.UiManager.GetModalCount() > 0)
            return;

		if (_userTank != null)
        {
            UiMessageBox.ShowMessageBox("이미 구입한 전차입니다.", "오류");
            return;
        }
        
		var price = _tank.Price;
		var isPossibleUserLevelFree = G.Uc.User.Level >= _tank.FreeRequiredUserLevel;
		// On the free path the medal check is skipped.
		if (!isPossibleUserLevelFree && G.Uc.User.Medal < price)
        {
			ShopTaskProcessor.ShowMedalInsufficientDialog(Nls.Str("전차 구매"));
            return;
        }

        UiDialogHandle uiDialog;
		// The free confirmation shows a cost of 0 medals.
		if (isPossibleUserLevelFree)
		{
			uiDialog = G.UiManager.ShowModal<TankConfirmDialog>(
				Accessor.TankConfirmDialog, new TankConfirmDialog.Argument()
                {
					Title = Nls.Str("전차 구매"),
					Message = Nls.Format("유저레벨 {0}을 달성하여 {1}를 무료로 받습니다. 계속하시겠습니까?", _tank.FreeRequiredUserLevel, _tank.Name),
					DetailMessage = Nls.Format("{0}개의 메달이 소모됩니다.", 0),
					CostType = GoodsType.Medal,
					Cost = 0
				},
                UiManager.ShowModalOption.BlackCurtain);
		}
		else
		{
			uiDialog = G.UiManager.ShowModal<TankConfirmDialog>(
				Accessor.TankConfirmDialog, new TankConfirmDialog.Argument()
				{
					Title = Nls.Str("전차 구매"),
					Message = Nls.Format("{0}를 구매하시겠습니까?", _tank.Name),
					DetailMessage = Nls.Format("{0}개의 메달이 소모됩니다.", price),
					CostType = GoodsType.Medal,
					Cost = price
				},
                UiManager.ShowModalOption.BlackCurtain);
		}
        uiDialog.Hidden = (dialog, param) =>
        {
            if (param == null)
                return;

            var doNext = (bool)param;
            if (doNext == false)
                return;

            StartCoroutine(ProcessBuyTank(_tank.Id));
        };
    }

    private IEnumerator ProcessRaiseTank(int tankId)
    {
        // With no communicator, the level is raised locally by storing the result of AddLevel(1)
        // back into G.Uc.Tanks, and the result dialog is shown right away.
        if (G.Comm == null)
        {
            G.Uc.Tanks[tankId] = G.Uc.Tanks[tankId].AddLevel(1);
            G.UiManager.ShowModal<TankRaiseResultDialog>(Accessor.TankRaiseResultDialog, new TankRaiseResultDialog.Argument()
            {
                TankId = tankId,
                TargetValue=G.Uc.Tanks[tankId].Level
            },
                UiManager.ShowModalOption.BlackCurtain);
            // Init rereads _userTank and redraws the page with the new level.
            Init(tankId);
            yield break;
        }
        var call = new Communicator.Call(new PqRaiseTank { TankId = tankId});
        // The coroutine waits for the send to finish; a non-negative Reply.Code is treated as
        // success.
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        if (call.Reply.Code >= 0)
        {
            // TargetValue is read from G.Uc.Tanks after the reply arrives.
            G.UiManager.ShowModal<TankRaiseResultDialog>(Accessor.TankRaiseResultDialog, new TankRaiseResultDialog.Argument()
            {
                TankId = tankId,
                TargetValue = G.Uc.Tanks[tankId].Level
            },
                UiManager.ShowModalOption.BlackCurtain);
            Init(tankId);
        }
    }

    private IEnumerator ProcessBuyTank(int tankId)
    {
        if (G.Comm == null)
        {
            // With no communicator, ownership is granted locally by adding the entry before
            // redrawing.
            G.Uc.Tanks.Add(tankId, new UserTank(0, 0));
            Init(tankId);
            yield break;
        }

        // The input blocker covers the whole request and is hidden after it whatever the reply
        // code.
        G.UiManager.ShowInputBlocker();
        var call = new Communicator.Call(new PqBuyTank { TankId = tankId });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        if (call.Reply.Code >= 0)
        {
            Init(tankId);
            // After a successful buy, the scene is asked to refresh its tab buttons.
            Scene.RefreshTabButtons();
            UiMessageBox.ShowMessageBox(Nls.Format("{0} 구매에 성공하였습니다.", GameCommon.Data.Tank.Table[tankId].Name), Nls.Str("구매결과"));
        }
        G.UiManager.HideInputBlocker();
    }

	private IEnumerator ProcessLoadPortrait(int id)
	{
		// The resource id joins the prefix with the tank id; for example, id 7 gives
		// "TankPortrait_7".
		var arg = new ResourceRequest<Texture2D>() { Id = "TankPortrait_" + id };
		yield return G.ActiveSceneObject.StartCoroutine(G.ResourceManager.ProcessLoadTankPortrait(arg));
		Accessor.TankImage.mainTexture = arg.Result;
		Accessor.TankImage.MakePixelPerfect();
        // _userTank is checked after loading finishes, so the tint matches ownership at that
        // moment.
        if (_userTank != null)
            Accessor.TankImage.color = Color.white;
        else
            Accessor.TankImage.color = new Color(0.1f, 0.1f, 0.1f, 1f);
	}

}
