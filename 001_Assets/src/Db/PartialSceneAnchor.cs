/*
 * Tracks whether a named sub-scene has been loaded additively into the current scene, moving
 * through None, Linking and Linked. Awake picks the starting state, and TryLink or TryLinkAsync
 * start the additive load. The state only becomes Linked when NotifyLinkDone is called, so
 * ProcessLink keeps waiting after the load finishes until that call arrives.
 */
using System.Collections;
using UnityEngine;

public class PartialSceneAnchor : MonoBehaviour {
    public enum LinkState {
        None,
        Linking,
        Linked,
    }

	public string SubSceneName;
	[HideInInspector]
	public bool Merged;

    public LinkState State { get; private set; }

	// Use this for initialization
	protected void Awake() {
        if (Merged) {
            State = LinkState.Linked;
        } else {
            // If the loaded level is this sub-scene, the anchor starts in Linking, so callers wait
            // for NotifyLinkDone instead of loading it again.
            State = (SubSceneName == Application.loadedLevelName) ? LinkState.Linking : LinkState.None;
        }
	}

    public void TryLink() {
        StartCoroutine(ProcessLink());
    }

    public IEnumerator TryLinkAsync() {
        // A caller that arrives during a link waits for it instead of starting a second load; an
        // anchor that is already Linked returns at once.
        if (State == LinkState.Linking) {
            while (State == LinkState.Linking) {
                yield return null;
            }
        } else if (State == LinkState.None) {
            yield return StartCoroutine(ProcessLink());
        }
    }

    private IEnumerator ProcessLink() {
        State = LinkState.Linking;

        Debug.LogFormat("LoadLevelAdditiveAsync(\"{0}\")", SubSceneName);
        yield return Application.LoadLevelAdditiveAsync(SubSceneName);
        Debug.LogFormat("LoadLevelAdditiveAsync(\"{0}\") done", SubSceneName);

        while (State != LinkState.Linked) {
            yield return null;
        }
    }

    internal void NotifyLinkDone() {
        State = LinkState.Linked;
    }
}
