/*
 * Passes show events to the tab controller and provides a static profile click handler. For any
 * user but oneself, the handler asks for confirmation and then visits that user.
 */
using UnityEngine;
using Core.Utility;

public class HallOfFameDialog : UiDialog
{
	public TabController HallOfFameTabController;

	public override void OnShow(object param)
	{
		HallOfFameTabController.NotifyShow();
	}

	public static void OnProfileClick(GameObject sender)
	{
		var id = sender.GetBoundParameter<int>();

		if (id == G.Uid)
			return;

		UiMessageBox.ShowQuestionBox(Nls.Str("방문 하시겠습니까?"), Nls.Str("친구 방문"), UiMessageBox.QuestionType.YesNo, result =>
		{
			if (result != UiMessageBox.QuestionResult.Yes) return;

			FriendTaskProcessor.VisitFriend(id);
		});

	}
}
