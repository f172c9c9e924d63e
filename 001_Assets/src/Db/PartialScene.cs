/*
 * Joins this object's children into a root scene at run time. When this scene is the one loaded on
 * its own, it records its name in a static field, additively loads the root scene and waits until
 * any PartialSceneAnchor exists. It then finds the anchor whose SubSceneName equals SceneName,
 * moves its own children under that anchor, calls NotifyLinkDone and destroys the topmost object
 * of its own hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartialScene : MonoBehaviour
{
    public static string LoadingPartialScene;
    
	public string SceneName;
	public string RootSceneName;
	
    // Use this for initialization
    protected void Start()
    {
        StartCoroutine (ProcessLink ());
    }

    private IEnumerator ProcessLink()
    {
        // The topmost ancestor is found first so that the whole hierarchy can be destroyed once
        // the children have moved out.
        var sceneRoot = transform;
        while (sceneRoot.parent != null) {
            sceneRoot = sceneRoot.parent;
        }
        
        if (Application.loadedLevelName == SceneName) {
            LoadingPartialScene = SceneName;
            
            var rootSceneName = RootSceneName;
            if (string.IsNullOrEmpty (rootSceneName)) {
                // With no RootSceneName the root is the text before the first underscore, so
                // "Town_Shop" loads "Town".
                rootSceneName = SceneName.Substring (0, SceneName.IndexOf ('_'));
            }
            Debug.LogFormat ("LoadLevelAdditiveAsync(\"{0}\")", rootSceneName);
            yield return Application.LoadLevelAdditiveAsync (rootSceneName);
            Debug.LogFormat ("LoadLevelAdditiveAsync(\"{0}\") done", rootSceneName);
            
            // This waits frame by frame for any anchor at all, not one whose SubSceneName matches.
            while (FindObjectOfType<PartialSceneAnchor>() == null) {
                yield return null;
            }
        }
        
        var anchor = FindObjectsOfType<PartialSceneAnchor>().FirstOrDefault (a => a.SubSceneName == SceneName);
        if (anchor != null) {
            // Children are copied into an array first because reparenting removes them from this
            // transform and shifts childCount and the indices during the loop.
            var childs = new Transform[transform.childCount];
            for (int i = 0; i < transform.childCount; ++i) {
                childs [i] = transform.GetChild (i);
            }
            foreach (var child in childs) {
                // Setting parent keeps the world pose, so the old local values are restored
                // afterwards to place each child relative to the anchor as it sat relative to this
                // object.
                var localPosition = child.localPosition;
                var localRotation = child.localRotation;
                var localScale = child.localScale;

                child.parent = anchor.transform;
                child.transform.localPosition = localPosition;
                child.transform.localRotation = localRotation;
                child.transform.localScale = localScale;
            }
            anchor.NotifyLinkDone();
        } else {
            G.Logger.ErrorFormat("PartialScene({0}, {1}) cannot find anchor.", SceneName, RootSceneName);
        }

		// Runs whether or not an anchor was found.
		Destroy (sceneRoot.gameObject);
    }
}
