/*
 * Abstract base for main-scene tutorial sequences: TutorialTutor_Main adds a subclass as a
 * component, runs StartTutorial with itself, then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;

using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using TemplateTable;
using Core.Utility;


using VeilHoleType = TutorialVeil.HoleType;

public abstract class TutorialTutor_Main_Base : MonoBehaviour
{
    protected static readonly Common.Logging.ILog _logger = Common.Logging.LogManager.GetLogger("Tutorial");

    public abstract IEnumerator StartTutorial(TutorialTutor_Main tutorMain);
}
