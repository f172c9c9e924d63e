using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using GameMessage;
using GameMessage.Services;
using GameMessage.Private;
using Message = GameMessage.Private.Message;

using ClientCommon;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using TemplateTable;
using Core.Unity;
using Core.Utility;

using TutorialTestCore;
using Fx;

using EndTutorialType = TutorialTestCore.TT.TM.EndTutorial.Type;
using VeilHoleType = TutorialVeil.HoleType;
using FxContainerExtension = Core.Unity.Fx.FxContainerExtension;

public abstract class TutorialTutor_Main_Base : MonoBehaviour
{
    protected static readonly Common.Logging.ILog _logger = Common.Logging.LogManager.GetLogger("Tutorial");

    public abstract IEnumerator StartTutorial(TutorialTutor_Main tutorMain);
}
