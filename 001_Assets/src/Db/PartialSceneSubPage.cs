/*
 * Loads a named sub-scene additively at most once per instance, and treats it as linked at once if
 * it is the level already loaded. Linked is set before the load starts, so a second call during a
 * load returns without waiting.
 */
using System.Collections;
using UnityEngine;

public class PartialSceneSubPage : MonoBehaviour {
    public string SubSceneName;

    public bool Linked { get; private set; }

	// Use this for initialization
	protected void Awake() {
        Linked = SubSceneName == Application.loadedLevelName;
	}

    public void TryLink() {
        if (Linked) {
            return;
        }
        StartCoroutine(ProcessLink());
    }

    public IEnumerator TryLinkAsync() {
        if (Linked) {
            yield break;
        }
        yield return StartCoroutine(ProcessLink());
    }

    private IEnumerator ProcessLink() {
        Linked = true;

        Debug.LogFormat("LoadLevelAdditiveAsync(\"{0}\")", SubSceneName);
        yield return Application.LoadLevelAdditiveAsync(SubSceneName);
        Debug.LogFormat("LoadLevelAdditiveAsync(\"{0}\") done", SubSceneName);
    }
}
