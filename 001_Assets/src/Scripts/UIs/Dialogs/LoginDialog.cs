/*
 * Shows its tab controller when opened, sending show then show-done.
 */
using UnityEngine;
using GameCommon.Data;

public class LoginDialog : UiDialog {
	public TabController TabController;

	public override void OnShow(object param)
	{
		TabController.NotifyShow();
		TabController.NotifyShowDone();
	}
}
