/*
 * Base for tutorial drivers. TutorialStart launches a coroutine that points the anchor manager at
 * ParentRoot, initialises the shared Toolkit and runs the subclass's DoTutorialSequence. Only when
 * that sequence has finished does it call the optional completion action.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using GameCommon;
using GameCommon.Data;

using UnityEngine;

public abstract class TutorialTutor : MonoBehaviour 
{
    protected static readonly Common.Logging.ILog _logger = Common.Logging.LogManager.GetLogger("Tutorial");

    public Transform ParentRoot;
    public TutorialToolkit Toolkit;
    readonly TutorialAnchorManager _anchorManager = new TutorialAnchorManager();

    public void TutorialStart(TutorialSequenceId tutorialSequenceId, Action completeAction = null)
    {
        _logger.InfoFormat("{0}.TutorialStart(Id={1})", this.GetType().Name, tutorialSequenceId);
        StartCoroutine( ProcessTutorialStart(tutorialSequenceId, completeAction) );
    }

    IEnumerator ProcessTutorialStart(TutorialSequenceId tutorialSequenceId, Action completeAction)
    {
        // AnchorRoot is assigned on every start, before the sequence runs, so anchor lookups made
        // by the sequence use ParentRoot.
        _anchorManager.AnchorRoot = ParentRoot;
        Toolkit.Init();
        yield return StartCoroutine( DoTutorialSequence(tutorialSequenceId) );
        if (completeAction != null)
            completeAction();
    }

    public TutorialAnchor GetTutorialAnchor(string anchorName)
    {
        return _anchorManager.GetAnchor(anchorName);
    }

    public Rect GetTutorialAnchorRect(string anchorName)
    {
        var anchor = _anchorManager.GetAnchor(anchorName);
        return Toolkit.GetWidgetRect(anchor.gameObject);
    }

    public List<TutorialAnchor> GetTutorialAnchors(string anchorName)
    {
        return _anchorManager.GetAnchors(anchorName);
    }

    protected abstract IEnumerator DoTutorialSequence(TutorialSequenceId tutorialSequenceId);
}
