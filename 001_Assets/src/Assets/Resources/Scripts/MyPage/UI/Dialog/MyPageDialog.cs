using Core.Unity.Extension;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using Communicator = Communicator.Communicator;
#if !DEPLOY
using Core.DebugUtility;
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
