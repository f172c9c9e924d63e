/*
 * Finds TutorialAnchor components under AnchorRoot by their Name and caches the name-to-list
 * results in a dictionary. A cache miss rebuilds the whole map from the hierarchy, inactive
 * objects included, so anchors created after the last build are found on their first request.
 */
using System.Collections.Generic;

using UnityEngine;


public class TutorialAnchorManager
{
    public Transform AnchorRoot;

    public TutorialAnchor GetAnchor(string name)
    {
        var anchors = GetAnchors(name);

        if (anchors == null)
        {
            return null;
        }

        // Duplicate names only log a warning listing each anchor's dotted path from its topmost
        // parent, such as Root.Panel.Button; the first one found is still returned.
        if (anchors.Count > 1)
        {
            string paths = string.Empty;
            foreach (var anchor in anchors)
            {
                paths += anchor.name;
                for (GameObject parent = anchor.GetParent(); parent != null; parent = parent.GetParent())
                {
                    paths = parent.name + "." + paths;
                }
                paths += "\n";
            }

            // 問題があるのでエラーを警告化 issue #2275
            G.Logger.WarnFormat("Multiple TutorialAnchors found : {0}\n\n{1}", name, paths);
        }

        return anchors[0];
    }

    /// <summary>
    /// A name still missing after the rebuild logs a warning and returns null, and every later
    /// request for that name rebuilds again.
    /// </summary>
    public List<TutorialAnchor> GetAnchors(string name)
    {
        // キャッシュしてあればそれを返す
        List<TutorialAnchor> anchors;

        if (_anchorMap.TryGetValue(name, out anchors))
        {
            return anchors;
        }

        // なければ再構築して
        BuildAnchorMap();

        // 二度目の取得でキャッシュされていなければ
        if (_anchorMap.TryGetValue(name, out anchors))
        {
            return anchors;
        }

        G.Logger.WarnFormat("TutorialAnchor not found: {0}", name);

        return null;
    }

    private readonly Dictionary<string, List<TutorialAnchor>> _anchorMap =
        new Dictionary<string, List<TutorialAnchor>>();

    private void BuildAnchorMap()
    {
        // Cleared first so that anchors removed from the hierarchy since the last build drop out
        // of the cache.
        _anchorMap.Clear();

        var stuff = AnchorRoot.GetComponentsInChildren<TutorialAnchor>(true);

        foreach (var anchor in stuff)
        {
            if (!_anchorMap.ContainsKey(anchor.Name))
            {
                _anchorMap.Add(anchor.Name, new List<TutorialAnchor>());
            }
            _anchorMap[anchor.Name].Add(anchor);
        }
    }
}
