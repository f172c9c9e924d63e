/*
 * Announces a cleared horde stage: the title comes from the current stage, the clear reward is
 * shown in a product slot and in text, and a second line names the next stage. The next stage is
 * the one whose id is the current id plus one. If the table has no such id, the second line is
 * hidden.
 */
using GameCommon;
using GameCommon.Data;
using UnityEngine;
using Core.Utility;
using TemplateTable;

public class GameHordeClearRewardDialog : UiDialog
{
    public class Argument 
	{
		public GameCommon.Data.Goods ClearReward;
	}

	public UILabel Title;
	public ProductSlot Product;
	public UILabel Description1;
	public UILabel Description2;

	public override void OnShow(object param) {
		var arg = (Argument)param;
		
		// 축하드립니다! 전 스테이지 보상은 발송해드렸습니다. 이제 xx 스테이지로 도전할 수 있습니다. 

		var currentStage = G.GameContext.StageDesc;

		Title.text = currentStage.Name + Nls.Str("도전 정복완료!");

		Product.Goods = arg.ClearReward;
		Description1.text = Nls.Str("축하 선물로 루비") + " " + arg.ClearReward.Value + Nls.Str("개가 지급되었습니다.");

			
		if (!Stage.Table.ContainsKey(currentStage.Id + 1)) {
			Description2.gameObject.SetActive(false);
			return;
		}

		var nextStage = Stage.Table[currentStage.Id + 1];

		Description2.gameObject.SetActive(true);
		Description2.text = Nls.Str("이제") + " " + nextStage.Name + " " + Nls.Str("도전에 입장할 수 있습니다.");
	}
}
