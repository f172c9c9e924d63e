/*
 * Shows an explanation of character elements, with the advantage damage multiplier taken from the
 * game rules, and closes with an Ok result.
 */
using UnityEngine;
using Core.Utility;

public class ElementsInfoDialog : UiDialog
{
	public UILabel ElementsInfo;

	public override void OnShow(object param)
	{
		ElementsInfo.text = Nls.Str("캐릭터들은 화, 수, 목 속성을 가지고 있습니다.") + "\n" +
            Nls.Format("그림처럼 화살표 방향의 속성 몬스터를 공격하면 {0}배의 피해를 입힙니다.", GameCommon.Data.GameRule.Data.ElementAdvantageDamage);
	}

	public void OnButtonOkClick()
	{
		Hide(UiMessageBox.QuestionResult.Ok);
	}
}
