/*
 * Base for cut scenes: ProcessPlayCutScene runs the subclass coroutine and rejects an overlapping
 * run by setting arg.IsSucceeded to false. OK and back clicks set HasUserConfirmed only while
 * WaitForUserConfirm is true.
 */
using System.Collections;
using UnityEngine;

public abstract class CutSceneObject : MonoBehaviour
{
	private bool _isCutScenePlaying;

	protected bool WaitForUserConfirm;
	protected bool HasUserConfirmed;

	public IEnumerator ProcessPlayCutScene(CutSceneArgument arg)
	{
		arg.IsSucceeded = true;

		// Check only for CutScence which WaitForUserConfirm is true
		if (_isCutScenePlaying)
		{
			arg.IsSucceeded = false;
			yield break;
		}

		_isCutScenePlaying = true;

		yield return StartCoroutine(ProcessCutScene(arg));

		_isCutScenePlaying = false;
	}

	protected abstract IEnumerator ProcessCutScene(CutSceneArgument arg);

	public void OnButtonOkClick()
	{
		if (!WaitForUserConfirm)
			return;

		HasUserConfirmed = true;
	}

	public virtual void OnBackButtonClick()
	{
		OnButtonOkClick();
	}
}
