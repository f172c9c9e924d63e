/*
 * Pause dialog with music and sound toggles bound to the saved config, plus continue and give-up
 * buttons that close it with a GameAction result. While the dialog is enabled, the "Sound" audio
 * category stays paused.
 */
using Core;
using UnityEngine;

public class GamePauseDialog : UiDialog
{
	#region Inspector

	public UIToggleButton MusicValue;
	public UIToggleButton FxValue;
	public UIButton ButtonGiveUp;

	#endregion

	#region Member

	public class Argument
	{
		public bool HideGiveUp;
	}

	#endregion

	#region Base

	public override void OnShow(object param)
	{
		var arg = (Argument)param;
		// A null argument leaves the give-up button as it was.
		if (null != arg)
		{
			ButtonGiveUp.gameObject.SetActive(!arg.HideGiveUp);
		}
	}

	protected void OnEnable()
	{
		// Label handlers are attached before the values are loaded from config and the config
		// handlers after, so any change event raised by loading reaches only the labels.
		MusicValue.ValueChanged += SwitchLabelOnChange;
		FxValue.ValueChanged += SwitchLabelOnChange;

		MusicValue.Value = G.Config.Music;
		FxValue.Value = G.Config.Sound;

		MusicValue.ValueChanged += OnMusicValueChange;
		FxValue.ValueChanged += OnFxValueChange;
		AudioController.PauseCategory("Sound", 0);
	}

	protected void OnDisable()
	{
		AudioController.UnpauseCategory("Sound", 0);

		MusicValue.ValueChanged -= OnMusicValueChange;
		FxValue.ValueChanged -= OnFxValueChange;
		MusicValue.ValueChanged -= SwitchLabelOnChange;
		FxValue.ValueChanged -= SwitchLabelOnChange;
	}

	private void OnMusicValueChange(UIToggleButton sender)
	{
		G.Config.Music = sender.Value;
		G.Config.Save();
		G.Config.Apply();
	}

	private void OnFxValueChange(UIToggleButton sender)
	{
		G.Config.Sound = sender.Value;
		G.Config.Save();
		// Apply runs with the category unpaused, and the dialog's pause is restored right after.
		AudioController.UnpauseCategory("Sound", 0);
		G.Config.Apply();
		AudioController.PauseCategory("Sound", 0);
	}

	public void SwitchLabelOnChange(UIToggleButton sender)
	{
		var label = sender.GetComponentInChildren<UILabel>();
		if (label)
		{
			// Moves the label 14 units right when on and 14 units left when off, so it sits on the
			// matching side of the toggle.
			Utility.SetLocalPositionX(label.transform, sender.Value ? 14f : -14f);
			label.text = sender.Value ? "ON" : "OFF";
		}
	}

	#endregion

	#region Callback

	public enum GameAction
	{
		Continue,
		GiveUp,
	}
	
	public void OnContinueGameButtonClicked()
	{
		Hide(GameAction.Continue);
	}

	public void OnGiveUpGameButtonClicked()
	{
		Hide(GameAction.GiveUp);
	}

	#endregion
}
