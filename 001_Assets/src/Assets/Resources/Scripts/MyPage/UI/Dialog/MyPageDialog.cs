using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
#if !DEPLOY
#endif

public class MyPageDialog : UiDialog {
	public TabController TabController;

	public override void OnShow(object param) {
		TabController.NotifyShow();
		TabController.NotifyShowDone();
		TabController.SelectTab(param == null ? 0 : (int)param);
	}

	public override void OnHide() {
		TabController.NotifyHide(false);
	}
}
