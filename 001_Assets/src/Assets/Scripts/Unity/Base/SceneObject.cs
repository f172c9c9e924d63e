/*
 * Base behaviour for scenes: OnActive registers this object as G's active scene and builds fresh
 * UI, cut-scene and notice managers, and OnStart then applies G.Config.
 */
using UnityEngine;

public class SceneObject : MonoBehaviour
{
	public UiManager UiManager { get; set; }
	public CutSceneManager CutSceneManager { get; set; }
	public UiNoticeManager UiNoticeManager { get; set; }

	protected void OnActive()
	{
		G.SetActiveScene(this);
		this.UiManager = new UiManager();
		this.UiManager.Init();
		this.CutSceneManager = new CutSceneManager(this);
		this.UiNoticeManager = new UiNoticeManager();
	}

	protected void OnStart()
	{
		G.Config.Apply();
	}

	protected void OnUpdate()
	{
	}
}
